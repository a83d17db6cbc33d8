/*
 * Helpers shared by the tests that reset the static MainView state and drive editor rows the way a
 * user would. Every test replaces the same static fields, so the assembly attribute turns off
 * parallel test runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torsaFen.Forms;
using torsaFen.Forms.CustomControls;
using torsaFen.Forms.Docking;
using torsaFen.MissionStorage;
using Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torsaFen.Tests
{
    /// <summary>Drives the editors' rows as a user does: typing, pressing, picking.</summary>
    static class Ui
    {
        public static Mission Reset(bool imperial = false)
        {
            // Replaces the mission, lock, unit converter, connection and map together, so no test
            // sees another test's items or vehicle.
            MainView.Mission = new Mission();
            MainView.MissionLocked = false;
            MainView.UnitsConverter = new UnitsConverter { Imperial = imperial };
            MainView.MavConnection = null;
            MainView._dockMap = new DockMap();
            return MainView.Mission;
        }

        /// <summary>
        /// Every added item sits at (47, 8) in frame 3 with altitude 100 unless another value is
        /// given. Returns the id the mission assigns.
        /// </summary>
        public static int Add(ushort command, float p1 = 0, float p2 = 0, float p3 = 0, float p4 = 0, float alt = 100) =>
            MainView.Mission.Add(new GenericMissionItem { Waypoint = new Locationwp { id = command, p1 = p1, p2 = p2, p3 = p3, p4 = p4, lat = 47, lng = 8, alt = alt, frame = 3 } });

        public static Locationwp Wp(int id) => MainView.Mission.Find(id).Waypoint;

        public static T Row<T>(Control[] rows, int index = 0) => rows.OfType<T>().ElementAt(index);

        /// <summary>
        /// Matches by label prefix, so "Airspeed" finds both the m/s row and the mph row. The
        /// prefix must match exactly one row or Single throws.
        /// </summary>
        public static SingleRowTextBox Box(Control[] rows, string label) => rows.OfType<SingleRowTextBox>().Single(r => r.LabelText.StartsWith(label));

        public static void Type(SingleRowTextBox row, double value)
        {
            var box = row.Controls.OfType<TextBox>().Single();
            // Invariant culture keeps the decimal point a dot whatever the machine's locale.
            // OnLeave is then raised as if focus had moved away.
            box.Text = value.ToString(CultureInfo.InvariantCulture);
            Raise(box, "OnLeave");
        }

        public static void Press(Control[] rows, string text) =>
            Raise(rows.SelectMany(r => r.Controls.OfType<Button>()).Single(b => b.Text == text), "OnClick");

        public static bool ApplyShown(Control[] rows) => rows.Single(r => r.Name == "ApplyButton").Visible;

        /// <summary>
        /// OnLeave and OnClick are protected, so reflection calls them directly to fire the events
        /// without showing a form.
        /// </summary>
        static void Raise(Control control, string method) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }
}
