using System;

namespace Utilities
{
    /// <summary>
    /// One mission item as the autopilot holds it: the MAVLink command, its four parameters, the
    /// position and the altitude frame.
    /// </summary>
    [Serializable]
    public struct Locationwp
    {
        public ushort id;
        public float p1;
        public float p2;
        public float p3;
        public float p4;
        public double lat;
        public double lng;
        public float alt;
        public byte frame;
    }
}
