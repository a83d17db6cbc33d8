/*
 * Builds rows for a jump step: the target waypoint, shown one-based, and a repeat count, both
 * committed through the shared Apply/Cancel row.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Localization;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_DoJump
    {
        public static Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> mel = new();

            var applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true)
            {
                Name = "ApplyButton",
                Visible = false
            };

            // wp.p1 holds a zero-based index and is shown plus one; for example a stored 4 shows
            // as 5 and is written back as 5 - 1 = 4. The upper bound is WaypointCount - 1, read
            // once when the panel is built.
            var waypointIdRow = new SingleRowTextBox(L.GetResourceValue("Jump to waypoint #:"), wp.p1+1, 1, MainView.Mission.WaypointCount - 1, 1);
            var repeatRow = new SingleRowTextBox(L.GetResourceValue("Repeat times:"), wp.p2, 1, 100, 1);

            waypointIdRow.OnValueChanged += (sender, e) => applyActionButton.Visible = true;
            repeatRow.OnValueChanged += (sender, e) => applyActionButton.Visible = true;

            applyActionButton.OnApplyPressed += (sender, e) =>
            {
                // The target and the repeat count are written in two calls, each passing NaN for
                // the parameters it does not set. Only the first call passes the extra true
                // argument.
                MainView.Mission.ModifyParams(WaypointID, (float)waypointIdRow.Value-1, float.NaN, float.NaN, float.NaN, true);
                MainView.Mission.ModifyParams(WaypointID, float.NaN, (float)repeatRow.Value, float.NaN, float.NaN);
                applyActionButton.Visible = false;
            };

            applyActionButton.OnCancelPressed += (sender, e) =>
            {
                waypointIdRow.Value = wp.p1+1;
                repeatRow.Value = wp.p2;
                applyActionButton.Visible = false;
            };

            mel.Add(applyActionButton);
            mel.Add(repeatRow);
            mel.Add(waypointIdRow);

            foreach (var control in mel)
            {
                control.Enabled = !MainView.MissionLocked;
            }

            return mel.ToArray();
        }
    }
}
