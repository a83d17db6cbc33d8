/*
 * Exercises the main window as a whole. The tests click the map with a picked tool, show the
 * selected item's editor, check that a wizard run undoes as one step, and load plugins from a
 * folder into the menu.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenvaRa;
using DarkUI.Docking;
using torsaFen.Forms;
using torsaFen.Forms.CustomControls;
using torsaFen.Forms.Docking;
using Xunit;
using static torsaFen.Tests.Ui;

namespace torsaFen.Tests
{
    public class MainViewTests
    {
        /// <summary>
        /// Clicks land on a 400 by 400 map. A click with the delay tool adds one item with command
        /// 93. The survey tool takes four clicks that close back on the first corner and adds one
        /// more list item. After ClearSelected and selecting that item, the panel holds the
        /// survey's camera preset row.
        /// </summary>
        [Fact]
        public void ClickWithAToolAddsTheItemAndSelectingItShowsItsEditor()
        {
            var mission = Reset();
            using var view = new MainView();
            MainView._dockMap.Map.Size = new System.Drawing.Size(400, 400);
            MainView._dockMap.ToolPicker.SelectedItem = "DELAY";
            MainView._dockMap.ClickAt(200, 200);
            Assert.Equal(93, mission.Items.Single().Waypoint.id);
            Assert.Single(view.ItemList.Items);
            view.ItemList.SelectedIndex = 0;
            Assert.Contains(view.EditorPanel.Controls.OfType<SingleRowTextBox>(), r => r.LabelText == "Hold (sec):");

            MainView._dockMap.ToolPicker.SelectedItem = "SURVEY";
            foreach (var (x, y) in new[] { (100, 100), (300, 100), (300, 300), (100, 100) }) MainView._dockMap.ClickAt(x, y);
            Assert.Equal(2, view.ItemList.Items.Count);
            view.ItemList.ClearSelected();
            view.ItemList.SelectedIndex = 1;
            Assert.Contains(view.EditorPanel.Controls.OfType<SingleRowComboBox>(), r => r.LabelText == "Camera preset:");
        }

        /// <summary>
        /// One existing waypoint plus the wizard's items make 15 entries, and a single Undo returns
        /// to the one waypoint.
        /// </summary>
        [Fact]
        public void LoiterWizardRunIsOneUndoStep()
        {
            var mission = Reset();
            using var view = new MainView();
            mission.HomePosition = new Utilities.Locationwp { lat = 47, lng = 8 };
            Add(16);
            view.RunLoiterWizard(0, 120, false);
            Assert.Equal(15, view.ItemList.Items.Count);
            mission.Undo();
            Assert.Single(view.ItemList.Items);
        }

        /// <summary>
        /// The test assembly itself is copied in as plugin.dll so that TestPlugin is found. The
        /// window is shown before loading, and closing it should log start, run and close in that
        /// order.
        /// </summary>
        [Fact]
        public void PluginsGetTheirMenuItemAndRunBetweenStartAndClose()
        {
            Reset();
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.Copy(typeof(TestPlugin).Assembly.Location, Path.Combine(folder, "plugin.dll"));
            var view = new MainView();
            view.Show();
            view.LoadPlugins(folder);
            var item = view.MenuBar.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "Test tools").DropDownItems[0];
            Assert.Equal("Count", item.Text);
            item.PerformClick();
            view.Close();
            Assert.Equal("start run close ", AppDomain.CurrentDomain.GetData("plugin log"));
        }
    }

    public class TestPlugin : IPlugin
    {
        /// <summary>
        /// Appends to a string kept in the AppDomain's data. The first call concatenates onto null,
        /// which C# treats as empty, so the log has no leading text.
        /// </summary>
        static void Log(string what) => AppDomain.CurrentDomain.SetData("plugin log", AppDomain.CurrentDomain.GetData("plugin log") + what + " ");
        public DarkToolWindow pluginUI { get; set; }
        public bool isWidget => false;
        public string Name => "Count";
        public string MenuPath => "Test tools";
        public string gcsVersion => "1";
        public bool isLicenseValidated { get; set; }
        public void RunOnStart() => Log("start");
        public void RunOnClose() => Log("close");
        public void Run() => Log("run");
    }
}
