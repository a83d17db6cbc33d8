/*
 * Builds one airspeed row for a speed-change step, shown in the user's speed units and converted
 * back to autopilot units when the shared Apply/Cancel row is applied.
 */
using Localization;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_DoChangeSpeed
    {
        public static Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> mel = new();

            var applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true)
            {
                Name = "ApplyButton",
                Visible = false
            };

            // The row works in display units, while the stored p2 and both limits are in autopilot
            // units: from MissionMinAirspeed up to 35, each passed through SpeedToDisplayUnits.
            var changeAirspeedRow = new SingleRowTextBox(L.GetResourceValue("Airspeed") + " (" + MainView.UnitsConverter.GetSpeedUnits + "):", (float)MainView.UnitsConverter.SpeedToDisplayUnits(wp.p2), (float)MainView.UnitsConverter.SpeedToDisplayUnits(MainView.MissionMinAirspeed), (float)MainView.UnitsConverter.SpeedToDisplayUnits(35), 1);

            changeAirspeedRow.OnValueChanged += (sender, e) => applyActionButton.Visible = true;

            applyActionButton.OnApplyPressed += (sender, e) =>
            {
                // p1 is written as 0 and the speed goes into p2, while p3 and p4 are passed as NaN
                // rather than copied from wp.
                MainView.Mission.ModifyParams(WaypointID, 0, (float)MainView.UnitsConverter.SpeedToApUnits(changeAirspeedRow.Value), float.NaN, float.NaN);
                applyActionButton.Visible = false;
            };

            applyActionButton.OnCancelPressed += (sender, e) =>
            {
                changeAirspeedRow.Value = (float)MainView.UnitsConverter.SpeedToDisplayUnits(wp.p2);
                applyActionButton.Visible = false;
            };

            mel.Add(applyActionButton);
            mel.Add(changeAirspeedRow);

            foreach (var control in mel)
            {
                control.Enabled = !MainView.MissionLocked;
            }

            return mel.ToArray();
        }
    }

}
