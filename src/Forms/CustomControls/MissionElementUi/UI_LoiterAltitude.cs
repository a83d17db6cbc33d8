/*
 * Builds a loiter-radius row in display distance units plus the shared altitude rows, and commits
 * both through one Apply/Cancel row.
 */
using System.Collections.Generic;
using Localization;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_LoiterAltitude
    {
        public static System.Windows.Forms.Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<System.Windows.Forms.Control> mel = new();

            var applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true)
            {
                Name = "ApplyButton",
                Visible = false
            };

            // A stored p2 of 0 is shown as 100 autopilot units, so the row displays
            // DistanceToDisplayUnits(100). The bounds run from -1000 to 1000 autopilot units, so
            // negative radii are accepted.
            var loiterRadiusRow = new SingleRowTextBox(L.GetResourceValue("Loiter radius") + " (" + MainView.UnitsConverter.GetDistanceUnits + "):", (float)MainView.UnitsConverter.DistanceToDisplayUnits(wp.p2 == 0 ? 100 : wp.p2), (float)MainView.UnitsConverter.DistanceToDisplayUnits(-1000), (float)MainView.UnitsConverter.DistanceToDisplayUnits(1000), (float)MainView.UnitsConverter.DistanceToDisplayUnits(10), false);

            var altitudeConfigControl = SingleRowAltitudeControl.GenerateControls(new[] { WaypointID }, wp, () => applyActionButton.Visible = true, ref L);
            // The altitude text row is taken as the last control the altitude builder returns; if
            // that control is of another type, the cast gives null.
            var altitudeRow = altitudeConfigControl[altitudeConfigControl.Length - 1] as SingleRowTextBox;

            loiterRadiusRow.OnValueChanged += (sender, e) => applyActionButton.Visible = true;

            applyActionButton.OnApplyPressed += (sender, e) =>
            {
                // Only p2 is written, converted back to autopilot units, and the altitude is
                // written in a second call.
                MainView.Mission.ModifyParams(WaypointID, float.NaN, (float)MainView.UnitsConverter.DistanceToApUnits(loiterRadiusRow.Value), float.NaN, float.NaN, true);
                MainView.Mission.ModifyAltitude(WaypointID, (float)altitudeRow.Value);
                applyActionButton.Visible = false;
            };

            applyActionButton.OnCancelPressed += (sender, e) =>
            {
                loiterRadiusRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(wp.p2 == 0 ? 100 : wp.p2);
                // Both rows go back to the build-time values, including the 100 fallback for a
                // zero radius.
                altitudeRow.Value = wp.alt;
                applyActionButton.Visible = false;
            };

            mel.Add(applyActionButton);
            mel.Add(loiterRadiusRow);
            mel.AddRange(altitudeConfigControl);

            foreach (var control in mel)
            {
                control.Enabled = !MainView.MissionLocked;
            }

            return mel.ToArray();
        }
    }
}
