using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace torsaFen.MissionStorage
{
    public static class Common
    {
        /// <summary>A copy that shares no object with the original ([Serializable] types only).</summary>
        public static T DeepCopy<T>(T source)
        {
            var formatter = new BinaryFormatter();
            using var stream = new MemoryStream();
            formatter.Serialize(stream, source);
            stream.Position = 0;
            return (T)formatter.Deserialize(stream);
        }
    }
}
