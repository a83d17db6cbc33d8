using System;
using System.Collections.Generic;
using GMap.NET;
using Utilities;

namespace torsaFen.MissionStorage
{
    /// <summary>One item of the mission; Id stays the item's own while others are inserted.</summary>
    [Serializable]
    public class GenericMissionItem
    {
        public int Id;
        public Locationwp Waypoint;
    }

    /// <summary>
    /// A fence record: a polygon of Points (5001/5002) or a circle around Waypoint with radius p1
    /// (5003/5004), and the altitude band it holds.
    /// </summary>
    [Serializable]
    public class GeoFence : GenericMissionItem
    {
        public const int DEFAULT_ALT_LOWER_BOUND_M = -1000;
        public const int DEFAULT_ALT_UPPER_BOUND_M = 10000;

        public bool active = true;
        public int alt_lower_bound_m = DEFAULT_ALT_LOWER_BOUND_M;
        public int alt_upper_bound_m = DEFAULT_ALT_UPPER_BOUND_M;
        public List<PointLatLng> Points = new List<PointLatLng>();
    }

    [Serializable]
    public class RallyPoint
    {
    }
}
