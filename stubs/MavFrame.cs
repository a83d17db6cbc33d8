// Stand-in for the MavLinkNet library (not served by any registry here): the MAVLink frame
// numbers that the project uses.
namespace MavLinkNet
{
    public enum MavFrame : byte
    {
        Global = 0,
        GlobalRelativeAlt = 3,
    }
}
