/*
 * Builds a trigger-distance row in display distance units and an Apply/Cancel row. It also adds a
 * button that sets the distance to zero and writes it at once, without waiting for Apply.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Localization;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_DoSetCameraTrigger
    {
        public static Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> mel = new();

            var applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true)
            {
                Name = "ApplyButton",
                Visible = false
            };

            // The value, the bounds and the step all pass through DistanceToDisplayUnits, so the
            // range is 0 to 1000 and the step is 1 in autopilot units, shown in the converter's
            // unit.
            var triggerDistanceRow = new SingleRowTextBox(L.GetResourceValue("Distance") + " (" + MainView.UnitsConverter.GetDistanceUnits + "):", (float)MainView.UnitsConverter.DistanceToDisplayUnits(wp.p1), (float)MainView.UnitsConverter.DistanceToDisplayUnits(0), (float)MainView.UnitsConverter.DistanceToDisplayUnits(1000), (float)MainView.UnitsConverter.DistanceToDisplayUnits(1));

            var disableBtn = new SingleRowButton("Disable camera trigger");

            disableBtn.OnPressed += (sender, e) =>
            {
                // The row is set to 0 first and the written value is then read back from it, so
                // the row and the stored p1 agree after the press.
                triggerDistanceRow.Value = 0;
                MainView.Mission.ModifyParams(WaypointID, (float)MainView.UnitsConverter.DistanceToApUnits(triggerDistanceRow.Value), float.NaN, float.NaN, float.NaN);
            };

            triggerDistanceRow.OnValueChanged += (sender, e) => applyActionButton.Visible = true;

            applyActionButton.OnApplyPressed += (sender, e) =>
            {
                // Only p1 is written, converted back to autopilot units.
                MainView.Mission.ModifyParams(WaypointID, (float)MainView.UnitsConverter.DistanceToApUnits(triggerDistanceRow.Value), float.NaN, float.NaN, float.NaN);
                applyActionButton.Visible = false;
            };

            applyActionButton.OnCancelPressed += (sender, e) =>
            {
                triggerDistanceRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(wp.p1);
                applyActionButton.Visible = false;
            };

            mel.Add(disableBtn);
            mel.Add(applyActionButton);
            mel.Add(triggerDistanceRow);

            foreach (var control in mel)
            {
                control.Enabled = !MainView.MissionLocked;
            }

            return mel.ToArray();
        }
    }
}
