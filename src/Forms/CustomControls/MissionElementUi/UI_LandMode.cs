/*
 * Builds rows for a landing step: two checkboxes stored as 1 or 0 in p1 and p2, the shared
 * altitude rows from SingleRowAltitudeControl, and a button that moves the item to the vehicle or
 * home position. Checkbox and altitude edits wait for the Apply/Cancel row, but the position
 * button writes at once.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Localization;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_LandMode
    {
        public static Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> mel = new();

            var applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true)
            {
                Name = "ApplyButton",
                Visible = false
            };

            var landModeRow = new SingleRowCheckBox(L.GetResourceValue("Continue mission?"), "", wp.p1 == 1);
            var landAtTakeoff = new SingleRowCheckBox(L.GetResourceValue("Land at Takeoff"), "", wp.p2 == 1);

            var setBtn = new SingleRowButton(L.GetResourceValue("Set at UAV position"));

            var altitudeControl = SingleRowAltitudeControl.GenerateControls(new[] { WaypointID }, wp, () => applyActionButton.Visible = true, ref L);
            // The last control returned by the altitude builder is taken as the altitude text row.
            // The as cast gives null if that control is of another type.
            var altitudeRow = altitudeControl[altitudeControl.Length - 1] as SingleRowTextBox;

            landModeRow.OnValueChanged += (sender, e) => applyActionButton.Visible = true;
            landAtTakeoff.OnValueChanged += (sender, e) => applyActionButton.Visible = true;

            setBtn.OnPressed += (sender, e) =>
            {

                if (MainView.MavConnection != null)
                {
                    // With a connection object, the position is used only when the link is up, the
                    // vehicle is disarmed and neither latitude nor longitude is 0; otherwise the
                    // press does nothing.
                    if (MainView.MavConnection.IsConnected && !MainView.MavConnection.CurrentState.IsVehicleArmed &&
                    MainView.MavConnection.CurrentState.VehicleLatitude != 0 && MainView.MavConnection.CurrentState.VehicleLongitude != 0)
                    {
                        // The altitude stays at wp.alt from build time, not the altitude row's
                        // current value.
                        MainView.Mission.ModifyPosition(WaypointID, new Utilities.PointLatLngAlt(MainView.MavConnection.CurrentState.VehicleLatitude, MainView.MavConnection.CurrentState.VehicleLongitude, wp.alt));
                        applyActionButton.Visible = false;
                    }
                }
                else
                {
                    // With no connection object at all, the mission home position is used instead.
                    MainView.Mission.ModifyPosition(WaypointID, new Utilities.PointLatLngAlt(MainView.Mission.HomePosition.lat, MainView.Mission.HomePosition.lng, wp.alt));
                    applyActionButton.Visible = false;
                }
            };

            applyActionButton.OnApplyPressed += (sender, e) =>
            {
                // p1 and p2 are written in two calls with the extra true argument, and the
                // altitude from the row is written last.
                MainView.Mission.ModifyParam1(WaypointID, landModeRow.IsChecked ? 1 : 0, true);
                MainView.Mission.ModifyParam2(WaypointID, landAtTakeoff.IsChecked ? 1 : 0, true);
                MainView.Mission.ModifyAltitude(WaypointID, (float)altitudeRow.Value);
                applyActionButton.Visible = false;
            };

            applyActionButton.OnCancelPressed += (sender, e) =>
            {
                // Cancel resets the altitude row and both checkboxes to the values the panel was
                // built with.
                altitudeRow.Value = wp.alt;
                landModeRow.IsChecked = wp.p1 == 1;
                landAtTakeoff.IsChecked = wp.p2 == 1;
                applyActionButton.Visible = false;
            };

            mel.Add(applyActionButton);
            mel.Add(setBtn);
            mel.Add(landAtTakeoff);
            mel.Add(landModeRow);
            // The altitude rows are added before the loop, so the locked-mission loop disables
            // them too.
            mel.AddRange(altitudeControl);

            foreach (var control in mel)
            {
                control.Enabled = !MainView.MissionLocked;
            }

            return mel.ToArray();
        }
    }
}
