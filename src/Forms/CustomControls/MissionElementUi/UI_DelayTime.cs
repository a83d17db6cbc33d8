/*
 * Builds the edit rows for a delay step: a hold time in seconds and a UTC hour, minute and second,
 * seeded from wp.p1 to wp.p4. Any row change reveals a shared Apply/Cancel row. Apply writes all
 * four values through MainView.Mission.ModifyParams in one call, and Cancel puts the rows back to
 * the wp values the panel was built with.
 */
using Localization;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_DelayTime
    {
        public static Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> mel = new();

            var applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true)
            {
                Name = "ApplyButton",
                Visible = false
            };

            // The bounds are 0 to 3600 seconds for the hold and 0–23, 0–59 and 0–59 for the three
            // clock rows.
            var holdParam1Row = new SingleRowTextBox(L.GetResourceValue("Hold (sec):"), wp.p1, 0, 3600, 5);
            var holdParam2Row = new SingleRowTextBox(L.GetResourceValue("Hour (UTC):"), wp.p2, 0, 23, 1);
            var holdParam3Row = new SingleRowTextBox(L.GetResourceValue("Minute (UTC):"), wp.p3, 0, 59, 5);
            var holdParam4Row = new SingleRowTextBox(L.GetResourceValue("Second (UTC):"), wp.p4, 0, 59, 30);

            holdParam1Row.OnValueChanged += (sender, e) => applyActionButton.Visible = true;
            holdParam2Row.OnValueChanged += (sender, e) => applyActionButton.Visible = true;
            holdParam3Row.OnValueChanged += (sender, e) => applyActionButton.Visible = true;
            holdParam4Row.OnValueChanged += (sender, e) => applyActionButton.Visible = true;

            applyActionButton.OnApplyPressed += (sender, e) =>
            {
                // All four parameters are written together in p1 to p4 order, so an edit to one
                // row also rewrites the other three with what their rows show.
                MainView.Mission.ModifyParams(WaypointID, (float)holdParam1Row.Value, (float)holdParam2Row.Value, (float)holdParam3Row.Value, (float)holdParam4Row.Value);
                applyActionButton.Visible = false;
            };

            applyActionButton.OnCancelPressed += (sender, e) =>
            {
                holdParam1Row.Value = wp.p1;
                holdParam2Row.Value = wp.p2;
                holdParam3Row.Value = wp.p3;
                holdParam4Row.Value = wp.p4;
                // Hiding comes after the resets so that, if setting Value raises OnValueChanged,
                // the button still ends up hidden.
                applyActionButton.Visible = false;
            };

            mel.Add(applyActionButton);
            mel.Add(holdParam4Row);
            mel.Add(holdParam3Row);
            mel.Add(holdParam2Row);
            mel.Add(holdParam1Row);

            foreach (var control in mel)
            {
                // MissionLocked is read once, while the panel is built.
                control.Enabled = !MainView.MissionLocked;
            }

            return mel.ToArray();
        }
    }
}
