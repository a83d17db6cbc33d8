/*
 * Names the MAVLink mission command numbers that the editors and tests use. A waypoint stores the
 * raw number in its id, so the tests add items with 93 for a delay or 177 for a jump, and they
 * expect 5004 once a circle fence turns exclusive.
 */
namespace TorsaFenLib
{
    public static class DProtocolHelpers
    {
        /// <summary>MAVLink mission commands, by their protocol numbers.</summary>
        public enum MAV_CMD : ushort
        {
            MAV_CMD_NAV_WAYPOINT = 16,
            MAV_CMD_NAV_LOITER_TIME = 19,
            MAV_CMD_NAV_LAND = 21,
            MAV_CMD_NAV_TAKEOFF = 22,
            MAV_CMD_NAV_LOITER_TO_ALT = 31,
            MAV_CMD_NAV_DELAY = 93,
            MAV_CMD_DO_JUMP = 177,
            MAV_CMD_DO_CHANGE_SPEED = 178,
            MAV_CMD_DO_LAND_START = 189,
            MAV_CMD_DO_DIGICAM_CONTROL = 203,
            MAV_CMD_DO_SET_CAM_TRIGG_DIST = 206,
            MAV_CMD_DO_VTOL_TRANSITION = 3000,
            MAV_CMD_NAV_FENCE_POLYGON_VERTEX_INCLUSION = 5001,
            MAV_CMD_NAV_FENCE_POLYGON_VERTEX_EXCLUSION = 5002,
            MAV_CMD_NAV_FENCE_CIRCLE_INCLUSION = 5003,
            MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION = 5004,
        }
    }
}
