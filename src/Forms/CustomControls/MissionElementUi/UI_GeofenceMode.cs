/*
 * Builds the rows for one geofence item. Every item gets an exclusion checkbox. When GetFence
 * returns fence data, rows for the active flag and the two altitude limits follow, plus loiter,
 * radius and centre rows for circle fences. Each row writes through ModifyFence as soon as it
 * changes, and every handler edits a field of the one captured gf and passes it back. Each row
 * checks MissionLocked itself, because the circle rows stay editable on a locked mission while the
 * fence is inactive.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using torsaFen.MissionStorage;
using Localization;
using static TorsaFenLib.DProtocolHelpers;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_GeofenceMode
    {
        /// <summary>
        /// Builds the fence rows. Polygon and circle exclusion items count as exclusion fences, and
        /// circle fences also get the radius and centre rows.
        /// </summary>
        public static Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> mel = new();

            var geofenceModeRow = new SingleRowCheckBox(L.GetResourceValue("Fence rule:"), L.GetResourceValue("EXCLUSION"), wp.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_POLYGON_VERTEX_EXCLUSION || wp.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION);
            geofenceModeRow.Enabled = !MainView.MissionLocked;
            geofenceModeRow.OnValueChanged += (sender, e) =>
            {
                if (!MainView.MissionLocked)
                {
                    // This overload takes a bool saying whether the item should now be an
                    // exclusion fence; the other rows pass the whole gf instead.
                    MainView.Mission.ModifyFence(WaypointID, geofenceModeRow.IsChecked);
                }
                else
                {
                    // On a locked mission the box is set back to the state derived from wp.id, so
                    // the click has no lasting effect.
                    geofenceModeRow.IsChecked = wp.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_POLYGON_VERTEX_EXCLUSION || wp.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION;
                }
            };

            // When gf is null, only the mode row is returned.
            var gf = MainView.Mission.GetFence(WaypointID);

            if (gf != null)
            {
                var geofenceActiveRow = new SingleRowCheckBox(L.GetResourceValue("Fence active:"), L.GetResourceValue("Active"), gf.active);
                geofenceActiveRow.Enabled = !MainView.MissionLocked;
                geofenceActiveRow.OnValueChanged += (sender, e) =>
                {
                    if (MainView.MissionLocked)
                    {
                        // The box is reset to gf.active before returning, so it keeps showing the
                        // stored flag.
                        geofenceActiveRow.IsChecked = gf.active;
                        return;
                    }
                    gf.active = geofenceActiveRow.IsChecked;
                    MainView.Mission.ModifyFence(WaypointID, gf);
                };
                mel.Add(geofenceActiveRow);

                // The lower limit runs from DEFAULT_ALT_LOWER_BOUND_M to
                // DEFAULT_ALT_UPPER_BOUND_M, while the upper limit below starts at 0. Both are
                // cast to int before they are stored, so a fractional entry is truncated toward
                // zero.
                var geofenceAltitudeLower = new SingleRowTextBox(L.GetResourceValue("Lower Limit Alt. (AMSL in m)"), gf.alt_lower_bound_m, GeoFence.DEFAULT_ALT_LOWER_BOUND_M, GeoFence.DEFAULT_ALT_UPPER_BOUND_M, 10, false);
                geofenceAltitudeLower.Enabled = !MainView.MissionLocked;
                geofenceAltitudeLower.OnValueChanged += (sender, e) =>
                {
                    if (!MainView.MissionLocked)
                    {
                        gf.alt_lower_bound_m = (int)geofenceAltitudeLower.Value;
                        MainView.Mission.ModifyFence(WaypointID, gf);
                    }
                };
                mel.Add(geofenceAltitudeLower);

                var geofenceAltitudeUpper = new SingleRowTextBox(L.GetResourceValue("Upper Limit Alt. (AMSL in m)"), gf.alt_upper_bound_m, 0, GeoFence.DEFAULT_ALT_UPPER_BOUND_M, 10, false);
                geofenceAltitudeUpper.Enabled = !MainView.MissionLocked;
                geofenceAltitudeUpper.OnValueChanged += (sender, e) =>
                {
                    if (!MainView.MissionLocked)
                    {
                        gf.alt_upper_bound_m = (int)geofenceAltitudeUpper.Value;
                        MainView.Mission.ModifyFence(WaypointID, gf);
                    }
                };
                mel.Add(geofenceAltitudeUpper);

                // For circle items, inclusion or exclusion, the waypoint's p1 is used as the
                // radius and lat/lng as the centre.
                if (gf.Waypoint.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION || gf.Waypoint.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_INCLUSION)
                {
                    var GeofenceAsLoiter = new SingleRowButton("Use as Loiter", !gf.active && MainView.MissionLocked);
                    GeofenceAsLoiter.OnPressed += (sender, e) =>
                    {
                        // The press does nothing unless a connection exists, it is connected and
                        // the fence is inactive.
                        if (MainView.MavConnection != null && MainView.MavConnection.IsConnected)
                        {
                            if (!gf.active)
                            {
                                // The second argument is true when p1 is under 100 in absolute
                                // value: p1 = 80 gives true and p1 = -150 gives false.
                                MainView._dockMap.GoToLocationAction(new GMap.NET.PointLatLng(gf.Waypoint.lat, gf.Waypoint.lng), Math.Abs(gf.Waypoint.p1) < 100, float.NaN, float.NaN, gf.Waypoint.p1);
                            }
                        }
                    };
                    // The button is added only for an inactive fence, so an active fence never
                    // shows it.
                    if (!gf.active)
                    {
                        mel.Add(GeofenceAsLoiter);
                    }

                    var geofenceRadius = new SingleRowTextBox(L.GetResourceValue("Radius (in m)"), (int)gf.Waypoint.p1, 1, 10000, 10, false);
                    // The row is enabled when the mission is unlocked or the fence is inactive, so
                    // an inactive circle stays editable even on a locked mission.
                    geofenceRadius.Enabled = !MainView.MissionLocked || !gf.active;
                    geofenceRadius.OnValueChanged += (sender, e) =>
                    {
                        if (!MainView.MissionLocked || !gf.active)
                        {
                            // The waypoint is read into a local, changed, and assigned back to
                            // gf.Waypoint before ModifyFence is called. The longitude and latitude
                            // handlers below follow the same steps.
                            var wp2 = gf.Waypoint;
                            wp2.p1 = (int)geofenceRadius.Value;
                            gf.Waypoint = wp2;
                            MainView.Mission.ModifyFence(WaypointID, gf);
                        }
                    };
                    mel.Add(geofenceRadius);

                    var geofencePosLon = new SingleRowTextBox(L.GetResourceValue("Longitude (in deg)"), gf.Waypoint.lng, -180, 180, 0.0003, false);
                    geofencePosLon.Enabled = !MainView.MissionLocked || !gf.active;
                    geofencePosLon.OnValueChanged += (sender, e) =>
                    {
                        if (!MainView.MissionLocked || !gf.active)
                        {
                            var wp3 = gf.Waypoint;
                            wp3.lng = geofencePosLon.Value;
                            gf.Waypoint = wp3;
                            MainView.Mission.ModifyFence(WaypointID, gf);
                        }
                    };
                    mel.Add(geofencePosLon);

                    var geofencePosLat = new SingleRowTextBox(L.GetResourceValue("Latitude (in deg)"), gf.Waypoint.lat, -90, 90, 0.0003, false);
                    geofencePosLat.Enabled = !MainView.MissionLocked || !gf.active;
                    geofencePosLat.OnValueChanged += (sender, e) =>
                    {
                        if (!MainView.MissionLocked || !gf.active)
                        {
                            var wp4 = gf.Waypoint;
                            wp4.lat = geofencePosLat.Value;
                            gf.Waypoint = wp4;
                            MainView.Mission.ModifyFence(WaypointID, gf);
                        }
                    };
                    mel.Add(geofencePosLat);
                }
            }
            // The mode row is added after all the others, so it ends the returned array.
            mel.Add(geofenceModeRow);

            return mel.ToArray();
        }
    }
}
