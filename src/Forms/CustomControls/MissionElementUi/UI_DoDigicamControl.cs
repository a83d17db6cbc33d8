/*
 * Builds a camera-action picker and three option panels that all use wp.p2: recording on/off,
 * day/IR mode, and pilot/stow. wp.p1 selects the action (0 trigger, 2 recording, 3 IR status, 26
 * camera mode) and decides which panel starts visible. Changing the combo hides every panel, shows
 * the matching one and writes the new p1. Each radio pair writes p2 as soon as it is clicked, and
 * there is no Apply/Cancel row.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Localization;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    public static class UI_DoDigicamControl
    {
        public static Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> mel = new();

            Panel recordingControlPanel = new Panel()
            {
                Name = "recordingControlPanel",
                Dock = DockStyle.Top,
                Visible = false,
                Height = 27
            };
            
            // Each radio pair sits in its own panel, so checking one button only unchecks its
            // partner in that panel.
            RadioButton cb_rec_on = new RadioButton()
            {
                Text = L.GetResourceValue("Record on."),
                Dock = DockStyle.Right,
                Checked = wp.p2 == 1
            };

            // If wp.p2 is neither 0 nor 1, neither recording button starts checked.
            RadioButton cb_rec_off = new RadioButton()
            {
                Text = L.GetResourceValue("Record off."),
                Dock = DockStyle.Right,
                Checked = wp.p2 == 0
            };

            // Both handlers take the value from cb_rec_on, so either event writes 1 when recording
            // is on and 0 otherwise. A single click can run both handlers, and both give the same
            // result.
            cb_rec_on.CheckedChanged += (_sender, _e) => MainView.Mission.ModifyParam2(WaypointID, cb_rec_on.Checked ? 1 : 0);
            cb_rec_off.CheckedChanged += (_sender, _e) => MainView.Mission.ModifyParam2(WaypointID, cb_rec_on.Checked ? 1 : 0);

            recordingControlPanel.Controls.Add(cb_rec_on);
            recordingControlPanel.Controls.Add(cb_rec_off);



            Panel IrStatusControlPanel = new Panel()
            {
                Name = "IrStatusControlPanel",
                Dock = DockStyle.Top,
                Visible = false,
                Height = 27
            };

            RadioButton cb_dayMode = new RadioButton()
            {
                Text = L.GetResourceValue("Day mode."),
                Dock = DockStyle.Right,
                Checked = wp.p2 == 0
            };

            RadioButton cb_irMode = new RadioButton()
            {
                Text = L.GetResourceValue("IR mode."),
                Dock = DockStyle.Right,
                Checked = wp.p2 == 1
            };

            // This pair reads cb_dayMode instead: day writes 0 to p2 and IR writes 1.
            cb_dayMode.CheckedChanged += (_sender, _e) => MainView.Mission.ModifyParam2(WaypointID, cb_dayMode.Checked ? 0 : 1);
            cb_irMode.CheckedChanged += (_sender, _e) => MainView.Mission.ModifyParam2(WaypointID, cb_dayMode.Checked ? 0 : 1);
            IrStatusControlPanel.Controls.Add(cb_dayMode);
            IrStatusControlPanel.Controls.Add(cb_irMode);

            Panel ChangeCamModeControlPanel = new Panel()
            {
                Name = "ChangeCamModeControlPanel",
                Dock = DockStyle.Top,
                Visible = false,
                Height = 27
            };
            // Pilot starts checked for any nonzero p2, and Stow only for 0, so this pair always
            // starts with exactly one button checked.
            RadioButton cb_pilotMode = new RadioButton()
            {
                Text = L.GetResourceValue("Pilot"),
                Dock = DockStyle.Right,
                Checked = wp.p2 != 0
            };

            RadioButton cb_stow = new RadioButton()
            {
                Text = L.GetResourceValue("Stow"),
                Dock = DockStyle.Right,
                Checked = wp.p2 == 0
            };

            // Pilot writes -35 to p2 and Stow writes 0.
            cb_pilotMode.CheckedChanged += (_sender, _e) => MainView.Mission.ModifyParam2(WaypointID, cb_pilotMode.Checked ? -35 : 0);
            cb_stow.CheckedChanged += (_sender, _e) => MainView.Mission.ModifyParam2(WaypointID, cb_pilotMode.Checked ? -35 : 0);
            

            ChangeCamModeControlPanel.Controls.Add(cb_pilotMode);
            ChangeCamModeControlPanel.Controls.Add(cb_stow);

            var possibleActions = new string[] { 
                L.GetResourceValue("Trigger camera"), 
                L.GetResourceValue("Recording control"), 
                L.GetResourceValue("IR status Day/Night"), 
                L.GetResourceValue("Change camera mode") 
            };

            // Maps p1 to a combo index. Any p1 other than 0, 2, 3 or 26 falls back to index 0,
            // Trigger camera; for example p1 = 26 gives 3, Change camera mode.
            int selectedIndex = wp.p1 switch
            {
                0f => 0,
                2f => 1,
                3f => 2,
                26f => 3,
                _ => 0
            };
            // Shows the panel for the stored action before the combo handler is attached, so the
            // first view matches wp without writing anything.
            if (wp.p1 == 2)
            {
                recordingControlPanel.Visible = true;
            }
            else if (wp.p1 == 3)
            {
                IrStatusControlPanel.Visible = true;
            }
            else if (wp.p1 == 26)
            {
                ChangeCamModeControlPanel.Visible = true;
            }

            var ActionType = new SingleRowComboBox(L.GetResourceValue("Action:"), selectedIndex < 0 || selectedIndex >= possibleActions.Length ? L.GetResourceValue("Not Set") : possibleActions[selectedIndex], possibleActions);

            ActionType.OnValueChanged += (sender, e) =>
            {
                // All panels are hidden first so that at most one is visible after a switch.
                recordingControlPanel.Visible = false;
                IrStatusControlPanel.Visible = false;
                ChangeCamModeControlPanel.Visible = false;

                var selecteditem = ActionType.SelectedValue;
                if (selecteditem == null)
                    return;

                switch (selecteditem)
                {
                    case var setcamtrigg when setcamtrigg.Equals(possibleActions[0]):
                        //Clear all params and reset lat long
                        MainView.Mission.ModifyPosition(WaypointID, new Utilities.PointLatLngAlt(0, 0, 0), true, true);
                        MainView.Mission.ModifyParams(WaypointID, 0, 0, 0, 0);
                        break;

                    case var Recording when Recording.Equals(possibleActions[1]):
                        recordingControlPanel.Visible = true;
                        // A switch changes only p1. p2 and the radio states stay as they were, so
                        // p2 changes only when a radio button is clicked.
                        MainView.Mission.ModifyParam1(WaypointID, 2);
                        break;

                    case var IrStatus when IrStatus.Equals(possibleActions[2]):
                        IrStatusControlPanel.Visible = true;
                        MainView.Mission.ModifyParam1(WaypointID, 3);
                        break;

                    case var camMode when camMode.Equals(possibleActions[3]):
                        ChangeCamModeControlPanel.Visible = true;
                        MainView.Mission.ModifyParam1(WaypointID, 26);
                        break;


                }
            };

            mel.Add(ChangeCamModeControlPanel);
            mel.Add(IrStatusControlPanel);
            mel.Add(recordingControlPanel);
            mel.Add(ActionType);

            foreach (var control in mel)
            {
                // Disabling a panel also disables its radio buttons.
                control.Enabled = !MainView.MissionLocked;
            }

            return mel.ToArray();
        }
    }
}
