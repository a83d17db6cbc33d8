/*
 * Checks each mission-item editor by building its rows with GenerateControls, typing and pressing
 * through the Ui helpers, and then reading the stored waypoint back. Every test first calls Reset,
 * so each editor sees a fresh mission and map. Add places a single item at (47, 8) with altitude
 * 100 unless told otherwise. Most editors hold typed values until Apply, while a few write as soon
 * as a choice is made. The tests pin down which editors do which, along with unit conversion,
 * locking and Cancel.
 */
using System.Linq;
using System.Windows.Forms;
using Localization;
using torsaFen.Forms;
using torsaFen.Forms.CustomControls;
using torsaFen.Forms.CustomControls.MissionElementUi;
using torsaFen.MissionStorage;
using torsaFen.SeldaTra;
using Xunit;
using static torsaFen.Tests.Ui;

namespace torsaFen.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Passed by ref to every GenerateControls call, so it must be a field or a local rather
        /// than a property.
        /// </summary>
        LanguageProvider L = new LanguageProvider();

        /// <summary>
        /// Hold 30 and hour 99 stay in the rows until Apply. After Apply the four parameters read
        /// 30, 23, 0 and 0, so the hour ends at 23, and the Apply button hides again.
        /// </summary>
        [Fact]
        public void DelayTimeWritesTheFourParametersOnApply()
        {
            Reset();
            int id = Add(93, p1: 10);
            var rows = UI_DelayTime.GenerateControls(id, Wp(id), ref L);
            Type(Box(rows, "Hold"), 30);
            Type(Box(rows, "Hour"), 99);
            Assert.Equal(10, Wp(id).p1);
            Assert.True(ApplyShown(rows));
            Press(rows, "Apply");
            Assert.Equal(new[] { 30f, 23f, 0f, 0f }, new[] { Wp(id).p1, Wp(id).p2, Wp(id).p3, Wp(id).p4 });
            Assert.False(ApplyShown(rows));
        }

        /// <summary>
        /// The item starts with p1 1, p2 15 and p3 7. After typing 22 and pressing Apply, p2 holds
        /// 22, p3 keeps 7 and p1 is expected at 0.
        /// </summary>
        [Fact]
        public void ChangeSpeedWritesAirspeedAndKeepsTheOtherParameters()
        {
            Reset();
            int id = Add(178, p1: 1, p2: 15, p3: 7);
            var rows = UI_DoChangeSpeed.GenerateControls(id, Wp(id), ref L);
            Type(Box(rows, "Airspeed (m/s)"), 22);
            Press(rows, "Apply");
            Assert.Equal(new[] { 0f, 22f, 7f }, new[] { Wp(id).p1, Wp(id).p2, Wp(id).p3 });
        }

        /// <summary>
        /// Picking the second action writes 2 to p1 at once and shows the recording panel, whose
        /// "Record on." choice writes 1 to p2. Picking the first action hides the panel and zeroes
        /// p1 to p3, latitude and longitude, while altitude stays 100.
        /// </summary>
        [Fact]
        public void DigicamActionsSetTheActionAndItsOption()
        {
            Reset();
            int id = Add(203, p1: 0, p2: 5, p3: 5);
            var rows = UI_DoDigicamControl.GenerateControls(id, Wp(id), ref L);
            var panel = rows.Single(r => r.Name == "recordingControlPanel");
            Row<SingleRowComboBox>(rows).SelectedIndex = 1;
            Assert.Equal(2, Wp(id).p1);
            Assert.True(panel.Visible);
            panel.Controls.OfType<RadioButton>().First(b => b.Text == "Record on.").Checked = true;
            Assert.Equal(1, Wp(id).p2);

            Row<SingleRowComboBox>(rows).SelectedIndex = 0;
            Assert.False(panel.Visible);
            Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0f }, new[] { Wp(id).p1, Wp(id).p2, Wp(id).p3, (float)Wp(id).lat, (float)Wp(id).lng });
            Assert.Equal(100, Wp(id).alt);
        }

        /// <summary>
        /// Four waypoints come before the jump. The stored target 0 is shown as 1, and typing 3
        /// stores 2, so the row counts from one while p1 counts from zero. The repeat count goes to
        /// p2 unchanged.
        /// </summary>
        [Fact]
        public void DoJumpStoresTheTargetZeroBased()
        {
            Reset();
            for (int i = 0; i < 4; i++) Add(16);
            int id = Add(177, p1: 0, p2: 1);
            var rows = UI_DoJump.GenerateControls(id, Wp(id), ref L);
            Assert.Equal(1, Box(rows, "Jump").Value);
            Type(Box(rows, "Jump"), 3);
            Type(Box(rows, "Repeat"), 5);
            Press(rows, "Apply");
            Assert.Equal(new[] { 2f, 5f }, new[] { Wp(id).p1, Wp(id).p2 });
        }

        /// <summary>
        /// The distance goes to p1 on Apply, and the disable button writes 0 to p1 without Apply.
        /// </summary>
        [Fact]
        public void CameraTriggerDistanceAppliesAndDisables()
        {
            Reset();
            int id = Add(206, p1: 20);
            var rows = UI_DoSetCameraTrigger.GenerateControls(id, Wp(id), ref L);
            Type(Box(rows, "Distance"), 35);
            Press(rows, "Apply");
            Assert.Equal(35, Wp(id).p1);
            Press(rows, "Disable camera trigger");
            Assert.Equal(0, Wp(id).p1);
        }

        /// <summary>
        /// A circle fence of radius 60 is placed through the map. The last checkbox turns it into
        /// exclusion command 5004, the first checkbox deactivates it, and typing a radius writes p1
        /// without Apply. With the mission then locked and a vehicle connected, the rebuilt rows
        /// keep the loiter button enabled and ignore a new lower bound. Pressing that button sends
        /// the fence centre and radius to the vehicle state.
        /// </summary>
        [Fact]
        public void GeofenceRowsSwitchRuleAndSendTheVehicleToAnInactiveCircle()
        {
            Reset();
            int id = MainView._dockMap.AddWPToMap(47.01, 8.02, 0, Forms.Docking.DockMap.GdPlannerTools.FENCE_CIRCLE, 60, null, null, null);
            var rows = UI_GeofenceMode.GenerateControls(id, Wp(id), ref L);
            rows.OfType<SingleRowCheckBox>().Last().IsChecked = true;
            Assert.Equal(5004, Wp(id).id);
            Row<SingleRowCheckBox>(rows).IsChecked = false;
            Type(Box(rows, "Radius"), 250);
            Assert.False(MainView.Mission.GetFence(id).active);
            Assert.Equal(250, MainView.Mission.GetFence(id).Waypoint.p1);

            MainView.MissionLocked = true;
            MainView.MavConnection = new VehicleConnection();
            MainView.MavConnection.Connect(47, 8);
            rows = UI_GeofenceMode.GenerateControls(id, Wp(id), ref L);
            Assert.True(Row<SingleRowButton>(rows).Controls[0].Enabled);
            Type(Box(rows, "Lower"), 50);
            Assert.Equal(GeoFence.DEFAULT_ALT_LOWER_BOUND_M, MainView.Mission.GetFence(id).alt_lower_bound_m);
            Press(rows, "Use as Loiter");
            var state = MainView.MavConnection.CurrentState;
            Assert.Equal(new[] { 47.01, 8.02, 250 }, new[] { state.VehicleLatitude, state.VehicleLongitude, state.LoiterRadius });
        }

        /// <summary>
        /// With no connection the button falls back to the home position and keeps altitude 30.
        /// With a connection it takes the vehicle's position, and once the vehicle is armed the
        /// position is left as it was. Checking the first box and applying altitude 12 gives p1 0
        /// and p2 1. After Cancel, checking the second box again must still show Apply.
        /// </summary>
        [Fact]
        public void LandSetsItselfAtTheVehicleOrAtHome()
        {
            Reset();
            int id = Add(21, alt: 30);
            MainView.Mission.HomePosition = new Utilities.Locationwp { lat = 46.5, lng = 7.5 };
            var rows = UI_LandMode.GenerateControls(id, Wp(id), ref L);
            Press(rows, "Set at UAV position");
            Assert.Equal(new[] { 46.5, 7.5, 30 }, new[] { Wp(id).lat, Wp(id).lng, Wp(id).alt });

            MainView.MavConnection = new VehicleConnection();
            MainView.MavConnection.Connect(46.6, 7.7);
            Press(rows, "Set at UAV position");
            Assert.Equal(new[] { 46.6, 7.7 }, new[] { Wp(id).lat, Wp(id).lng });

            MainView.MavConnection.Disconnect();
            MainView.MavConnection.Connect(46.9, 7.9);
            MainView.MavConnection.CurrentState.IsVehicleArmed = true;
            Press(rows, "Set at UAV position");
            Assert.Equal(46.6, Wp(id).lat);

            Row<SingleRowCheckBox>(rows).IsChecked = true;
            Type(Box(rows, "Altitude"), 12);
            Press(rows, "Apply");
            Assert.Equal(new[] { 0f, 1f, 12f }, new[] { Wp(id).p1, Wp(id).p2, Wp(id).alt });

            rows = UI_LandMode.GenerateControls(id, Wp(id), ref L);
            Row<SingleRowCheckBox>(rows, 1).IsChecked = true;
            Press(rows, "Cancel");
            Row<SingleRowCheckBox>(rows, 1).IsChecked = true;
            Assert.True(ApplyShown(rows));
        }

        /// <summary>
        /// A stored radius of 0 is shown as 100. A negative radius of -250 is written to p2 as
        /// typed, together with the new altitude.
        /// </summary>
        [Fact]
        public void LoiterAltitudeWritesRadiusAndAltitude()
        {
            Reset();
            int id = Add(31, p2: 0, alt: 100);
            var rows = UI_LoiterAltitude.GenerateControls(id, Wp(id), ref L);
            Assert.Equal(100, Box(rows, "Loiter radius").Value);
            Type(Box(rows, "Loiter radius"), -250);
            Type(Box(rows, "Altitude"), 80);
            Press(rows, "Apply");
            Assert.Equal(new[] { -250f, 80f }, new[] { Wp(id).p2, Wp(id).alt });
        }

        /// <summary>
        /// Command 19 is edited here with the generic editor. The untyped p1 and p3 keep 300 and
        /// 150, and the first waypoint still sits at latitude 47, so only the edited item changes.
        /// </summary>
        [Fact]
        public void UnknownCommandWritesPositionAndParameters()
        {
            Reset();
            Add(16);
            int id = Add(19, p1: 300, p3: 150);
            var rows = UI_UnknownCommand.GenerateControls(id, Wp(id), ref L);
            Type(Box(rows, "Latitude"), 46.25);
            Type(Box(rows, "Longitude"), 7.5);
            Type(Box(rows, "Parameter 2"), 4);
            Type(Box(rows, "Altitude"), 60);
            Press(rows, "Apply");
            var wp = Wp(id);
            Assert.Equal(new[] { 46.25, 7.5, 60, 300, 4, 150 }, new double[] { wp.lat, wp.lng, wp.alt, wp.p1, wp.p2, wp.p3 });
            Assert.Equal(47, MainView.Mission.Items[0].Waypoint.lat);
        }

        /// <summary>
        /// p1 4 is shown as airplane mode, and choosing the first entry writes 3 to p1 with no
        /// Apply step.
        /// </summary>
        [Fact]
        public void VtolTransitionWritesTheModeAtOnce()
        {
            Reset();
            int id = Add(3000, p1: 4);
            var rows = UI_VtolTransitionMode.GenerateControls(id, Wp(id), ref L);
            Assert.Equal("Airplane mode", Row<SingleRowComboBox>(rows).SelectedValue);
            Row<SingleRowComboBox>(rows).SelectedIndex = 0;
            Assert.Equal(3, Wp(id).p1);
        }

        /// <summary>
        /// The editor gets two ids but only one waypoint to show. Apply sets altitude 150 on both
        /// ids, leaves the third item at 100 and raises MissionUpdated once, not once per id.
        /// </summary>
        [Fact]
        public void WaypointEditorSetsEveryIdWithOneAnnouncement()
        {
            var mission = Reset();
            int a = Add(16), b = Add(22), c = Add(16);
            int announced = 0;
            mission.MissionUpdated += (id, action) => announced++;
            var rows = UI_Waypoint.GenerateControls(new[] { a, b }, Wp(a), ref L);
            Type(Box(rows, "Altitude"), 150);
            Press(rows, "Apply");
            Assert.Equal(new[] { 150f, 150f, 100f }, new[] { Wp(a).alt, Wp(b).alt, Wp(c).alt });
            Assert.Equal(1, announced);
        }

        /// <summary>
        /// Setting MissionLocked before GenerateControls makes every returned row disabled, for
        /// single-id and multi-id editors alike.
        /// </summary>
        [Fact]
        public void LockedMissionBuildsDisabledRows()
        {
            Reset();
            int id = Add(93);
            MainView.MissionLocked = true;
            Assert.All(UI_DelayTime.GenerateControls(id, Wp(id), ref L), r => Assert.False(r.Enabled));
            Assert.All(UI_Waypoint.GenerateControls(new[] { id }, Wp(id), ref L), r => Assert.False(r.Enabled));
            Assert.All(UI_VtolTransitionMode.GenerateControls(id, Wp(id), ref L), r => Assert.False(r.Enabled));
        }

        /// <summary>
        /// In imperial mode 10 m/s shows as 22.369 mph and 100 m as 328.084 ft. Typing 45 mph
        /// stores about 20.117 m/s, and 656.168 ft stores 200 m, so the rows show display units
        /// while the waypoint keeps metres and metres per second.
        /// </summary>
        [Fact]
        public void ImperialEditorsShowDisplayUnitsAndWriteAutopilotUnits()
        {
            Reset(imperial: true);
            int speed = Add(178, p2: 10), loiter = Add(31, p2: 100);
            var speedRows = UI_DoChangeSpeed.GenerateControls(speed, Wp(speed), ref L);
            var loiterRows = UI_LoiterAltitude.GenerateControls(loiter, Wp(loiter), ref L);
            Assert.Equal(22.369, Box(speedRows, "Airspeed (mph)").Value, 3);
            Assert.Equal(328.084, Box(loiterRows, "Loiter radius (ft)").Value, 3);
            Type(Box(speedRows, "Airspeed"), 45);
            Press(speedRows, "Apply");
            Type(Box(loiterRows, "Loiter radius"), 656.168);
            Press(loiterRows, "Apply");
            Assert.Equal(20.117, Wp(speed).p2, 3);
            Assert.Equal(200, Wp(loiter).p2, 3);
        }

        /// <summary>
        /// Cancel puts the repeat row back to the built value 3, hides Apply and leaves p2 at 3,
        /// because nothing was applied.
        /// </summary>
        [Fact]
        public void CancelRestoresTheBuiltValues()
        {
            Reset();
            int id = Add(177, p1: 1, p2: 3);
            Add(16); Add(16);
            var rows = UI_DoJump.GenerateControls(id, Wp(id), ref L);
            Type(Box(rows, "Repeat"), 9);
            Press(rows, "Cancel");
            Assert.Equal(3, Box(rows, "Repeat").Value);
            Assert.False(ApplyShown(rows));
            Assert.Equal(3, Wp(id).p2);
        }
    }
}
