/*
 * Draws the mission and turns map clicks into mission changes, according to the tool picked in
 * ToolPicker. With NONE, a left drag pans the map. HOME moves home. FENCE_POLYGON and SURVEY
 * collect corners in _drawing until the polygon is closed. Every other tool goes through
 * AddWPToMap with default parameters. Nothing is stored here except the polygon being drawn: Draw
 * repaints on every Paint from the static MainView.Mission and MainView.MavConnection, and
 * MainView invalidates the map when the mission changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DarkUI.Docking;
using GMap.NET;
using GMap.NET.WindowsForms;
using torsaFen.MissionStorage;
using Utilities;
using static TorsaFenLib.DProtocolHelpers;

namespace torsaFen.Forms.Docking
{
    /// <summary>
    /// The planning map: the mission's items in order with the legs between them, the fences,
    /// the surveys, home and the vehicle. A click adds an item of the picked planner tool; a
    /// fence polygon or a survey takes clicks until one lands on its first corner.
    /// </summary>
    public class DockMap : DarkToolWindow
    {
        /// <summary>
        /// ToolPicker lists these names in declaration order, and Tool casts the selected index
        /// straight back to this enum. The values must therefore stay the default 0, 1, 2 and so
        /// on, with no explicit numbers.
        /// </summary>
        public enum GdPlannerTools
        {
            NONE, HOME, TAKEOFF, WAYPOINT, LOITER, LOITER_ALT, LAND, DELAY, CHANGE_SPEED, DO_JUMP,
            CAM_TRIGGER, DIGICAM, VTOL_TRANSITION, FENCE_POLYGON, FENCE_CIRCLE, SURVEY
        }

        /// <summary>
        /// Used as the loiter radius (p3 of LOITER, p2 of LOITER_ALT), as the radius p1 of a new
        /// fence circle, which Draw treats as metres, and as the GoTo radius.
        /// </summary>
        const float DefaultLoiterRadius = 100;
        const int NewItemAltitude = 100;

        public readonly GMapControl Map = new GMapControl { Dock = DockStyle.Fill };
        public readonly ComboBox ToolPicker = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Corners of the fence polygon or survey being drawn. It is cleared when the tool changes
        /// or when the polygon is closed into a mission item.
        /// </summary>
        private readonly List<PointLatLng> _drawing = new List<PointLatLng>();
        /// <summary>
        /// The pointer's last pixel position. It is updated on every drag move, so each pan step
        /// only covers the motion since the previous event.
        /// </summary>
        private Point _dragFrom;

        public DockMap()
        {
            ToolPicker.Items.AddRange(Enum.GetNames(typeof(GdPlannerTools)));
            ToolPicker.SelectedIndex = 0;
            // Dropping the half-drawn corners keeps them from carrying over into the next tool's
            // polygon.
            ToolPicker.SelectedIndexChanged += (s, e) => { _drawing.Clear(); Map.Invalidate(); };
            Map.Position = new PointLatLng(47.3977, 8.5456);
            Map.MouseDown += (s, e) => _dragFrom = e.Location;
            Map.MouseMove += (s, e) =>
            {
                // Panning only happens with the NONE tool, so dragging with a placing tool does
                // not move the map under the click.
                if (e.Button != MouseButtons.Left || Tool != GdPlannerTools.NONE) return;
                PointLatLng a = Map.FromLocalToLatLng(_dragFrom.X, _dragFrom.Y), b = Map.FromLocalToLatLng(e.X, e.Y);
                // The centre shifts by the geographic gap between the old and new pointer
                // positions. Dragging right puts b east of a, so the centre moves west and the
                // content follows the cursor.
                Map.Position = new PointLatLng(Map.Position.Lat + a.Lat - b.Lat, Map.Position.Lng + a.Lng - b.Lng);
                _dragFrom = e.Location;
                Map.Invalidate();
            };
            Map.MouseClick += (s, e) => { if (e.Button == MouseButtons.Left) ClickAt(e.X, e.Y); };
            Map.Paint += (s, e) => Draw(e.Graphics);
            Controls.Add(Map);
            Controls.Add(ToolPicker);
        }

        /// <summary>
        /// This relies on the picker index equalling the enum value; for example, index 3 is
        /// WAYPOINT.
        /// </summary>
        public GdPlannerTools Tool => (GdPlannerTools)ToolPicker.SelectedIndex;

        /// <summary>What a click at the map's pixel x, y does with the picked tool.</summary>
        public void ClickAt(int x, int y)
        {
            var p = Map.FromLocalToLatLng(x, y);
            switch (Tool)
            {
                case GdPlannerTools.NONE:
                    return;
                case GdPlannerTools.HOME:
                    MainView.Mission.HomePosition = new Locationwp { lat = p.Lat, lng = p.Lng };
                    break;
                case GdPlannerTools.FENCE_POLYGON:
                case GdPlannerTools.SURVEY:
                    // Once at least three corners exist, a click within 10 pixels of the first
                    // corner on both axes closes the polygon instead of adding another corner.
                    var first = _drawing.Count >= 3 ? Map.FromLatLngToLocal(_drawing[0]) : new PointF(float.NaN, 0);
                    if (Math.Abs(first.X - x) > 10 || Math.Abs(first.Y - y) > 10)
                    {
                        _drawing.Add(p);
                        break;
                    }
                    // The corners are copied before _drawing is cleared, because that list is
                    // reused for the next polygon.
                    var polygon = new List<PointLatLng>(_drawing);
                    _drawing.Clear();
                    // A fence polygon's waypoint carries the inclusion-vertex command, the corner
                    // count in p1 and the first corner's position.
                    if (Tool == GdPlannerTools.SURVEY)
                    {
                        var survey = new SurveyMissionItem { Polygon = polygon };
                        // The camera settings come first because they can overwrite TrigDist and
                        // Spacing, which Update then uses to lay out the grid.
                        survey.UpdateCameraSettings();
                        survey.Update();
                        MainView.Mission.Add(survey);
                    }
                    else
                        MainView.Mission.Add(new GeoFence { Points = polygon, Waypoint = new Locationwp { id = (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_POLYGON_VERTEX_INCLUSION, p1 = polygon.Count, lat = polygon[0].Lat, lng = polygon[0].Lng } });
                    break;
                default:
                    // New items are always placed at NewItemAltitude, with every parameter left at
                    // the tool's default.
                    AddWPToMap(p.Lat, p.Lng, NewItemAltitude, Tool, null, null, null, null);
                    break;
            }
            // The repaint is needed even when only a corner was added, because _drawing is not
            // part of the mission and raises no mission event.
            Map.Invalidate();
        }

        /// <summary>
        /// Adds the item of the tool to the mission at lat, lng; a null parameter takes the tool's
        /// default. Returns the new item's id.
        /// </summary>
        public int AddWPToMap(double lat, double lng, int alt, GdPlannerTools tool, double? p1, double? p2, double? p3, double? p4)
        {
            (MAV_CMD command, float d1, float d2, float d3) = tool switch
            {
                GdPlannerTools.TAKEOFF => (MAV_CMD.MAV_CMD_NAV_TAKEOFF, 0f, 0f, 0f),
                GdPlannerTools.LOITER => (MAV_CMD.MAV_CMD_NAV_LOITER_TIME, 60f, 0f, DefaultLoiterRadius),
                GdPlannerTools.LOITER_ALT => (MAV_CMD.MAV_CMD_NAV_LOITER_TO_ALT, 0f, DefaultLoiterRadius, 0f),
                GdPlannerTools.LAND => (MAV_CMD.MAV_CMD_NAV_LAND, 0f, 0f, 0f),
                GdPlannerTools.DELAY => (MAV_CMD.MAV_CMD_NAV_DELAY, 10f, 0f, 0f),
                GdPlannerTools.CHANGE_SPEED => (MAV_CMD.MAV_CMD_DO_CHANGE_SPEED, 0f, 15f, 0f),
                GdPlannerTools.DO_JUMP => (MAV_CMD.MAV_CMD_DO_JUMP, 0f, 1f, 0f),
                GdPlannerTools.CAM_TRIGGER => (MAV_CMD.MAV_CMD_DO_SET_CAM_TRIGG_DIST, 20f, 0f, 0f),
                GdPlannerTools.DIGICAM => (MAV_CMD.MAV_CMD_DO_DIGICAM_CONTROL, 0f, 0f, 0f),
                GdPlannerTools.VTOL_TRANSITION => (MAV_CMD.MAV_CMD_DO_VTOL_TRANSITION, 4f, 0f, 0f),
                GdPlannerTools.FENCE_CIRCLE => (MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_INCLUSION, DefaultLoiterRadius, 0f, 0f),
                _ => (MAV_CMD.MAV_CMD_NAV_WAYPOINT, 0f, 0f, 0f),
            };
            // Each of p1 to p3 is the caller's value when given, otherwise the tool's default; p4
            // falls back to 0. For example, LOITER with all nulls gives LOITER_TIME with p1 60, p2
            // 0 and p3 100. Tools missing from the switch, WAYPOINT included, become plain
            // waypoints. Altitude is relative to home.
            var wp = new Locationwp
            {
                id = (ushort)command, lat = lat, lng = lng, alt = alt, frame = (byte)MavLinkNet.MavFrame.GlobalRelativeAlt,
                p1 = (float)(p1 ?? d1), p2 = (float)(p2 ?? d2), p3 = (float)(p3 ?? d3), p4 = (float)(p4 ?? 0)
            };
            // Only FENCE_CIRCLE becomes a GeoFence and lands among the mission's fences; all other
            // tools add a GenericMissionItem. The returned id is whatever Mission.Add returns.
            return MainView.Mission.Add(tool == GdPlannerTools.FENCE_CIRCLE ? new GeoFence { Waypoint = wp } : new GenericMissionItem { Waypoint = wp });
        }

        /// <summary>
        /// Sends the connected vehicle to target to loiter there; useDefaultRadius loiters at the
        /// default radius instead of radius. The vehicle stand-in keeps its own altitude and speed.
        /// </summary>
        public void GoToLocationAction(PointLatLng target, bool useDefaultRadius, float altitude, float airspeed, float radius)
        {
            var link = MainView.MavConnection;
            // Without a connection, or while disconnected, this does nothing.
            if (link == null || !link.IsConnected) return;
            // The link receives only the target position and the chosen radius.
            link.GoTo(target.Lat, target.Lng, useDefaultRadius ? DefaultLoiterRadius : radius);
            Map.Invalidate();
        }

        /// <summary>
        /// Converts a position to a pixel in the map's current view, so results change whenever the
        /// map pans or zooms.
        /// </summary>
        private PointF At(double lat, double lng) => Map.FromLatLngToLocal(new PointLatLng(lat, lng));

        /// <summary>
        /// Turns a distance in metres into a pixel length. It takes the point newpos gives from
        /// lat, lng for 90 and metres, and returns the X distance in pixels between the two points;
        /// Draw uses it as a circle radius.
        /// </summary>
        private float Pixels(double lat, double lng, double metres)
        {
            var edge = new PointLatLngAlt(lat, lng, 0).newpos(90, metres, 0);
            return At(edge.Lat, edge.Lng).X - At(lat, lng).X;
        }

        private void Draw(Graphics g)
        {
            var mission = MainView.Mission;
            using var font = new Font(FontFamily.GenericSansSerif, 8);
            // Fences are painted first, so the route and markers are drawn on top of them.
            foreach (var fence in mission.Fences)
            {
                var w = fence.Waypoint;
                // Exclusion fences are drawn orange-red and inclusion fences lime green; a solid
                // line means active and a dashed line inactive.
                using var pen = new Pen(w.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_POLYGON_VERTEX_EXCLUSION || w.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION ? Color.OrangeRed : Color.LimeGreen, 2) { DashStyle = fence.active ? DashStyle.Solid : DashStyle.Dash };
                // In MAVLink numbering the circle fence commands come after the polygon ones, so
                // every id from circle inclusion upward is drawn as a circle, with p1 as its
                // radius in metres. Lower ids are drawn from Points.
                if (w.id >= (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_INCLUSION)
                {
                    float r = Pixels(w.lat, w.lng, w.p1);
                    var c = At(w.lat, w.lng);
                    g.DrawEllipse(pen, c.X - r, c.Y - r, 2 * r, 2 * r);
                }
                else if (fence.Points.Count > 1)
                    g.DrawPolygon(pen, fence.Points.Select(p => At(p.Lat, p.Lng)).ToArray());
            }

            var path = new List<PointF>();
            // Every item increments the count, including items without a position, so the labels
            // match MainView's list, where items come before fences.
            int number = 1;
            foreach (var item in mission.Items)
            {
                var w = item.Waypoint;
                if (item is SurveyMissionItem survey)
                {
                    if (survey.Polygon.Count > 1) g.DrawPolygon(Pens.White, survey.Polygon.Select(p => At(p.Lat, p.Lng)).ToArray());
                    foreach (var footprint in survey.Footprints)
                        g.DrawPolygon(Pens.LightSkyBlue, footprint.Select(p => At(p.Lat, p.Lng)).ToArray());
                    // A survey adds only its grid's waypoints to the route, not its camera trigger
                    // entries.
                    path.AddRange(survey.Grid.Where(i => i.id == (ushort)MAV_CMD.MAV_CMD_NAV_WAYPOINT).Select(i => At(i.lat, i.lng)));
                }
                else if (w.id < 100 && (w.lat != 0 || w.lng != 0))
                    path.Add(At(w.lat, w.lng));
                // A position of exactly 0, 0 is treated as unset, so such an item gets no marker
                // and no route point. Ids below 100 (MAVLink's navigation commands) join the route
                // and get a gold marker; other commands get a violet marker.
                if (w.lat != 0 || w.lng != 0)
                {
                    var c = At(w.lat, w.lng);
                    g.FillEllipse(w.id < 100 ? Brushes.Gold : Brushes.Violet, c.X - 5, c.Y - 5, 10, 10);
                    g.DrawString(number.ToString(), font, Brushes.White, c.X + 6, c.Y - 6);
                }
                number++;
            }
            // DrawLines needs at least two points, hence these count checks.
            if (path.Count > 1) g.DrawLines(Pens.Yellow, path.ToArray());
            // Previews the polygon being drawn: its open outline and a square at each corner.
            if (_drawing.Count > 1) g.DrawLines(Pens.White, _drawing.Select(p => At(p.Lat, p.Lng)).ToArray());
            foreach (var corner in _drawing.Select(p => At(p.Lat, p.Lng))) g.FillRectangle(Brushes.White, corner.X - 3, corner.Y - 3, 6, 6);

            var home = mission.HomePosition;
            // Home at 0, 0 counts as unset and is not drawn.
            if (home.lat != 0 || home.lng != 0)
            {
                var h = At(home.lat, home.lng);
                g.FillEllipse(Brushes.RoyalBlue, h.X - 8, h.Y - 8, 16, 16);
                g.DrawString("H", font, Brushes.White, h.X - 5, h.Y - 6);
            }
            var link = MainView.MavConnection;
            if (link != null && link.IsConnected)
            {
                // The vehicle is drawn from the link's current state, as a red triangle pointing
                // up.
                var v = At(link.CurrentState.VehicleLatitude, link.CurrentState.VehicleLongitude);
                g.FillPolygon(Brushes.Red, new[] { new PointF(v.X, v.Y - 10), new PointF(v.X + 7, v.Y + 8), new PointF(v.X - 7, v.Y + 8) });
            }
        }
    }
}
