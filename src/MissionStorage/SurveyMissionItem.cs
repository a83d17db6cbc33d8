/*
 * Turns a polygon and camera settings into a flight plan. UpdateCameraSettings should run first:
 * it fills GroundRes and may overwrite TrigDist and Spacing. Update then rebuilds Grid and
 * Footprints. All geometry runs in flat local metres around Polygon[0] (x east, y north). Lanes
 * clips parallel lines to the polygon and orders them, and Update turns each lane into waypoints,
 * camera triggers, overshoots and calibration shapes, then moves the item's own Waypoint onto the
 * first grid waypoint. DockMap draws Polygon, Footprints and Grid's waypoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GMap.NET;
using Utilities;
using static TorsaFenLib.DProtocolHelpers;

namespace torsaFen.MissionStorage
{
    /// <summary>
    /// A survey: a polygon covered by parallel lanes at Angle (degrees from north), Spacing apart,
    /// flown back and forth with the camera triggered every TrigDist. Update regenerates Grid.
    /// </summary>
    [Serializable]
    public class SurveyMissionItem : GenericMissionItem
    {
        /// <summary>
        /// The WGS84 equatorial radius in metres, used by the flat-earth conversions in ToLocal and
        /// ToLatLng.
        /// </summary>
        const double EarthRadius = 6378137;
        /// <summary>
        /// Offset in metres of each calibration waypoint from its centre point.
        /// </summary>
        const double CalibrationRadius = 50;
        const byte TerrainFrame = 10; // MAVLink's GLOBAL_TERRAIN_ALT

        public List<PointLatLng> Polygon = new List<PointLatLng>();
        public PhotoCamera Camera = new PhotoCamera();
        public GroundResolution GroundRes;

        /// <summary>
        /// Altitude is used for the main lanes and the camera maths; Altitude2 is used for the
        /// cross-pattern lanes.
        /// </summary>
        public double Altitude = 100;
        public double Altitude2 = 100;
        public double Angle;
        public double Spacing = 50;
        public double TrigDist = 20;
        public double Overshoot = 20;
        public double terrain_follow_alt_range_m = 10;
        /// <summary>
        /// The number of lanes skipped at each turn; Lanes flies the skipped ones on later passes.
        /// </summary>
        public int LaneSeparation;
        public int frame = (int)MavLinkNet.MavFrame.GlobalRelativeAlt;
        public bool DoCrosspattern, CalculateFootPrints, EnableCalibrationShapes, DoTerrainFollowing, StartFromEnd;

        /// <summary>The generated items: lane waypoints and camera trigger commands.</summary>
        public List<Locationwp> Grid = new List<Locationwp>();
        /// <summary>Each image's footprint on the ground, when CalculateFootPrints is set.</summary>
        public List<PointLatLng[]> Footprints = new List<PointLatLng[]>();

        public void SwitchGridStartPoint() => StartFromEnd = !StartFromEnd;

        /// <summary>
        /// Fills GroundRes from the camera and Altitude; where overlap or sidelap is set, the trigger
        /// distance and the spacing follow from them.
        /// </summary>
        public void UpdateCameraSettings()
        {
            var s = Camera.Sensor;
            var g = new GroundResolution();
            // The ground footprint scales with altitude over focal length. For example, with
            // Altitude 100, SensorWidth 13.2 and FocalLength 8.8 (same units for both),
            // GroundResWidth is 150. A zero image width or focal length yields zeros instead of
            // dividing by zero.
            g.Pix = s.ImageWidth > 0 ? s.SensorWidth / s.ImageWidth * 1000 : 0;
            g.MP = s.ImageWidth * s.ImageHeight / 1e6;
            g.GroundResWidth = s.FocalLength > 0 ? Altitude * s.SensorWidth / s.FocalLength : 0;
            g.GroundResHeight = s.FocalLength > 0 ? Altitude * s.SensorHeight / s.FocalLength : 0;
            g.GSD = s.ImageWidth > 0 ? g.GroundResWidth / s.ImageWidth : 0;
            g.GSD_CM = g.GSD * 100;
            g.FootprintSquareMeter = g.GroundResWidth * g.GroundResHeight;
            // Overlap applies along track (image height) and sidelap across track (image width).
            // With a height of 100 and 80 % overlap, the trigger distance is 100 − 80 = 20. With a
            // width of 150 and 60 % sidelap, the spacing is 150 − 90 = 60.
            g.OverlapDistance = g.GroundResHeight * Camera.Overlap / 100.0;
            g.SidelapDistance = g.GroundResWidth * Camera.Sidelap / 100.0;
            g.TriggerDistance = g.GroundResHeight - g.OverlapDistance;
            g.Spacing = g.GroundResWidth - g.SidelapDistance;
            // Half the image width and half the spacing, expressed as angles from straight down,
            // in degrees.
            g.ImageAngleAlpha = Math.Atan(g.GroundResWidth / 2 / Altitude) * 180 / Math.PI;
            g.ImageAngleBeta = Math.Atan(g.Spacing / 2 / Altitude) * 180 / Math.PI;
            GroundRes = g;
            // The derived values replace TrigDist and Spacing only when their percentage is set
            // and the result is positive; otherwise the manual values stay.
            if (Camera.Overlap > 0 && g.TriggerDistance > 0) TrigDist = g.TriggerDistance;
            if (Camera.Sidelap > 0 && g.Spacing > 0) Spacing = g.Spacing;
        }

        /// <summary>Regenerates the grid, and the footprints when asked for.</summary>
        public void Update()
        {
            Grid.Clear();
            Footprints.Clear();
            // Fewer than three corners, or a non-positive Spacing, leaves Grid and Footprints
            // empty and Waypoint untouched.
            if (Polygon.Count < 3 || Spacing <= 0) return;

            bool photo = Camera.payloadType == PhotoCamera.PayloadType.PhotoCamera;
            var legs = Lanes(Angle, Altitude);
            // The cross pattern adds a second set of lanes turned by 90° at Altitude2, and only
            // for photo payloads.
            if (DoCrosspattern && photo) legs.AddRange(Lanes(Angle + 90, Altitude2));
            if (StartFromEnd)
            {
                // Flying from the end means reversing the order of the legs and also swapping each
                // leg's start and end.
                legs.Reverse();
                legs = legs.Select(l => (l.To, l.From, l.Alt)).ToList();
            }
            // No lane crossed the polygon, so the grid stays empty.
            if (legs.Count == 0) return;

            // Terrain following overrides the chosen frame for every generated entry and for the
            // item's own waypoint.
            byte itemFrame = DoTerrainFollowing ? TerrainFrame : (byte)frame;
            void Add(MAV_CMD cmd, double[] at, double alt, float p1 = 0)
            {
                var ll = ToLatLng(at);
                Grid.Add(new Locationwp { id = (ushort)cmd, p1 = p1, lat = ll.Lat, lng = ll.Lng, alt = (float)alt, frame = itemFrame });
            }
            // Adds five waypoints around the point: the four corners offset by CalibrationRadius
            // on both axes, in the order shown, then the point itself. It does this only for
            // non-photo payloads with shapes enabled, once before the first leg and once after the
            // last.
            void Calibrate(double[] at, double alt)
            {
                if (!EnableCalibrationShapes || photo) return;
                // A figure eight flown through the point, for the payload's IMU calibration.
                foreach (var (x, y) in new[] { (1, 1), (1, -1), (-1, 1), (-1, -1), (0, 0) })
                    Add(MAV_CMD.MAV_CMD_NAV_WAYPOINT, new[] { at[0] + x * CalibrationRadius, at[1] + y * CalibrationRadius }, alt);
            }

            Calibrate(legs[0].From, legs[0].Alt);
            foreach (var (from, to, alt) in legs)
            {
                double length = Distance(from, to);
                // A unit vector along the leg, so At(d) is the point d metres from the leg's start
                // on the leg's line.
                double[] dir = { (to[0] - from[0]) / length, (to[1] - from[1]) / length };
                double[] At(double d) => new[] { from[0] + dir[0] * d, from[1] + dir[1] * d };
                // Overshoot extends each leg at both ends. A 300 m leg with Overshoot 20 gets
                // waypoints at −20 and 320.
                if (Overshoot > 0) Add(MAV_CMD.MAV_CMD_NAV_WAYPOINT, At(-Overshoot), alt);
                Add(MAV_CMD.MAV_CMD_NAV_WAYPOINT, from, alt);
                // The camera is triggered every TrigDist from the leg's start, and a distance of 0
                // at its end stops it.
                if (photo) Add(MAV_CMD.MAV_CMD_DO_SET_CAM_TRIGG_DIST, from, alt, (float)TrigDist);
                Add(MAV_CMD.MAV_CMD_NAV_WAYPOINT, to, alt);
                if (photo) Add(MAV_CMD.MAV_CMD_DO_SET_CAM_TRIGG_DIST, to, alt, 0);
                if (Overshoot > 0) Add(MAV_CMD.MAV_CMD_NAV_WAYPOINT, At(length + Overshoot), alt);

                if (CalculateFootPrints && photo && TrigDist > 0)
                {
                    // GroundRes was computed for Altitude, so footprints on the cross-pattern
                    // lanes scale by alt/Altitude; Altitude2 150 against 100 makes them 1.5 times
                    // larger. w and h are half-sizes.
                    double scale = alt / Altitude, w = GroundRes.GroundResWidth * scale / 2, h = GroundRes.GroundResHeight * scale / 2;
                    // One footprint every TrigDist from the leg's start, including the start, up
                    // to the leg's length.
                    for (double d = 0; d <= length; d += TrigDist)
                    {
                        var c = At(d);
                        // Rectangle corners: h goes along the leg and w goes across it, on the
                        // perpendicular (dir[1], −dir[0]).
                        Footprints.Add(new[] { (h, w), (h, -w), (-h, -w), (-h, w) }
                            .Select(p => ToLatLng(new[] { c[0] + dir[0] * p.Item1 + dir[1] * p.Item2, c[1] + dir[1] * p.Item1 - dir[0] * p.Item2 }))
                            .ToArray());
                    }
                }
            }
            Calibrate(legs[legs.Count - 1].To, legs[legs.Count - 1].Alt);

            // Each leg adds at least two waypoints, so a waypoint always exists once legs is
            // non-empty.
            var first = Grid.First(i => i.id == (ushort)MAV_CMD.MAV_CMD_NAV_WAYPOINT);
            // The item's own waypoint sits on the grid's first waypoint, so the map marker and the
            // list show the survey where it starts.
            Waypoint.lat = first.lat;
            Waypoint.lng = first.lng;
            Waypoint.alt = (float)Altitude;
            Waypoint.frame = itemFrame;
        }

        /// <summary>
        /// The lanes at angle, clipped to the polygon, in flying order: back and forth, with
        /// LaneSeparation lanes skipped at each turn and flown on a later pass.
        /// </summary>
        private List<(double[] From, double[] To, double Alt)> Lanes(double angle, double alt)
        {
            // Angle 0 gives along = (0, 1), north, and across = (1, 0), east; larger angles turn
            // the lanes clockwise.
            double a = angle * Math.PI / 180;
            double[] along = { Math.Sin(a), Math.Cos(a) }, across = { Math.Cos(a), -Math.Sin(a) };
            var pts = Polygon.Select(ToLocal).ToList();
            // Each corner is projected onto the across and along axes: c picks out the lane a
            // point belongs to, and s gives its position along that lane.
            var c = pts.Select(p => p[0] * across[0] + p[1] * across[1]).ToList();
            var s = pts.Select(p => p[0] * along[0] + p[1] * along[1]).ToList();
            // The polygon's width across the lanes, divided by Spacing and rounded up, gives the
            // lane count, with at least one lane. Rounding to 6 decimals first keeps a tiny float
            // excess from adding a lane; a width of 200 with Spacing 50 gives 4 lanes.
            int n = Math.Max(1, (int)Math.Ceiling(Math.Round((c.Max() - c.Min()) / Spacing, 6)));
            // The lanes are centred on the polygon's width. With c from 0 to 200 and 4 lanes, the
            // centre is 100 and the first lane is at 25, then 75, 125 and 175.
            double firstLane = (c.Min() + c.Max()) / 2 - (n - 1) * Spacing / 2;

            var lanes = new List<(double Start, double End, double Across)>();
            for (int i = 0; i < n; i++)
            {
                double lane = firstLane + i * Spacing;
                var hits = new List<double>();
                for (int j = 0; j < pts.Count; j++)
                {
                    int k = (j + 1) % pts.Count;
                    // An edge crosses the lane when its two ends lie on different sides of it.
                    // Linear interpolation then gives the along position of the crossing.
                    if ((c[j] <= lane) != (c[k] <= lane))
                        hits.Add(s[j] + (lane - c[j]) / (c[k] - c[j]) * (s[k] - s[j]));
                }
                // A lane runs from its smallest to its largest crossing; lanes with fewer than two
                // crossings are dropped.
                if (hits.Count >= 2) lanes.Add((hits.Min(), hits.Max(), lane));
            }

            // Pass g takes every step-th lane starting at g, and odd passes run in reverse. With
            // LaneSeparation 1 and six lanes, the order is 0, 2, 4, then 5, 3, 1.
            int step = LaneSeparation + 1;
            var order = new List<int>();
            for (int g = 0; g < step; g++)
            {
                var pass = Enumerable.Range(0, lanes.Count).Where(i => i % step == g).ToList();
                if (g % 2 == 1) pass.Reverse();
                order.AddRange(pass);
            }

            double[] Point(double sAlong, double cAcross) =>
                new[] { sAlong * along[0] + cAcross * across[0], sAlong * along[1] + cAcross * across[1] };
            // Directions alternate by position in the flying order: even entries run from start to
            // end, odd entries from end to start.
            return order.Select((lane, i) => i % 2 == 0
                ? (Point(lanes[lane].Start, lanes[lane].Across), Point(lanes[lane].End, lanes[lane].Across), alt)
                : (Point(lanes[lane].End, lanes[lane].Across), Point(lanes[lane].Start, lanes[lane].Across), alt)).ToList();
        }

        private static double Distance(double[] a, double[] b) => Math.Sqrt(Math.Pow(b[0] - a[0], 2) + Math.Pow(b[1] - a[1], 2));

        /// <summary>
        /// An equirectangular projection around the first corner: x is metres east, scaled by the
        /// cosine of that corner's latitude, and y is metres north. For example, 0.001° of latitude
        /// is about 111.3 m.
        /// </summary>
        private double[] ToLocal(PointLatLng p)
        {
            var o = Polygon[0];
            return new[] { (p.Lng - o.Lng) * Math.PI / 180 * EarthRadius * Math.Cos(o.Lat * Math.PI / 180), (p.Lat - o.Lat) * Math.PI / 180 * EarthRadius };
        }

        /// <summary>
        /// The inverse of ToLocal around the same origin, so results are only consistent while
        /// Polygon[0] stays unchanged.
        /// </summary>
        private PointLatLng ToLatLng(double[] xy)
        {
            var o = Polygon[0];
            return new PointLatLng(o.Lat + xy[1] / EarthRadius * 180 / Math.PI, o.Lng + xy[0] / (EarthRadius * Math.Cos(o.Lat * Math.PI / 180)) * 180 / Math.PI);
        }
    }
}
