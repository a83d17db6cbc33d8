/*
 * Builds the main window: the map on the left, and on the right a side panel with the item list
 * above the editor. The static fields are shared state read by other classes; DockMap, for
 * example, reads Mission and MavConnection directly. Mission.MissionUpdated refreshes the list and
 * repaints the map, and selecting in the list rebuilds the editor through ShowEditor. Plugins are
 * loaded at the end of the constructor and told about the close in OnFormClosed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenvaRa;
using GMap.NET;
using Localization;
using torsaFen.Forms.CustomControls;
using torsaFen.Forms.CustomControls.MissionElementUi;
using torsaFen.Forms.Docking;
using torsaFen.MissionStorage;
using torsaFen.SeldaTra;
using Utilities;
using static TorsaFenLib.DProtocolHelpers;

namespace torsaFen.Forms
{
    /// <summary>
    /// The main window: the map, the list of the mission's items and the editor panel for the
    /// selected ones, with the menus and the plugins' own items.
    /// </summary>
    public class MainView : Form
    {
        public static Mission Mission = new Mission();
        /// <summary>
        /// Toggled from the Mission menu; the editor is rebuilt every time it changes.
        /// </summary>
        public static bool MissionLocked;
        public static UnitsConverter UnitsConverter = new UnitsConverter();
        public static double MissionMinAirspeed = 10;
        /// <summary>
        /// Null until the first Connect, and reused after that, including after a Disconnect.
        /// </summary>
        public static VehicleConnection MavConnection;
        public static DockMap _dockMap;

        /// <summary>
        /// Multi-selection lets one waypoint editor receive several ids at once, as ShowEditor
        /// does.
        /// </summary>
        public readonly ListBox ItemList = new ListBox { Dock = DockStyle.Top, Height = 220, SelectionMode = SelectionMode.MultiExtended, IntegralHeight = false };
        public readonly Panel EditorPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        public readonly MenuStrip MenuBar = new MenuStrip();
        public readonly List<IPlugin> Plugins = new List<IPlugin>();
        private readonly Panel _side = new Panel { Dock = DockStyle.Fill };
        /// <summary>
        /// Maps each list row to its item's id. RefreshList rebuilds it in the same order as the
        /// rows, so row i belongs to _listIds[i].
        /// </summary>
        private readonly List<int> _listIds = new List<int>();
        private LanguageProvider L = new LanguageProvider();
        /// <summary>
        /// True while RefreshList rebuilds the rows, so that the selection events fired by clearing
        /// and reselecting do not rebuild the editor.
        /// </summary>
        private bool _refreshing;

        public MainView()
        {
            Text = "Ground Control Station - Mission Planner";
            Width = 1200;
            Height = 800;
            _dockMap = new DockMap();
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(_dockMap);
            // The Fill panel is added before the Top list, so WinForms docks the list first along
            // the top and the editor takes the remaining space.
            _side.Controls.Add(EditorPanel);
            _side.Controls.Add(ItemList);
            split.Panel2.Controls.Add(_side);
            Controls.Add(split);
            // The splitter is set on Load, once the final width is known, which leaves about 440
            // pixels for the side panel.
            Load += (s, e) => split.SplitterDistance = split.Width - 440;
            Controls.Add(MenuBar);
            MainMenuStrip = MenuBar;

            var mission = MenuPath("Mission");
            var lockItem = new ToolStripMenuItem("Lock mission") { CheckOnClick = true };
            lockItem.CheckedChanged += (s, e) => { MissionLocked = lockItem.Checked; ShowEditor(); };
            mission.DropDownItems.Add(lockItem);
            mission.DropDownItems.Add("Loiter mission wizard...", null, (s, e) => AskLoiterWizard());
            var metric = new ToolStripMenuItem("Metric") { Checked = true };
            var imperial = new ToolStripMenuItem("Imperial");
            // Keeps the two unit entries checked as a pair and rebuilds the editor after each
            // switch.
            void Units(bool on) { UnitsConverter.Imperial = on; imperial.Checked = on; metric.Checked = !on; ShowEditor(); }
            metric.Click += (s, e) => Units(false);
            imperial.Click += (s, e) => Units(true);
            MenuPath("Units").DropDownItems.AddRange(new ToolStripItem[] { metric, imperial });
            MenuPath("Vehicle").DropDownItems.Add("Connect", null, (s, e) =>
            {
                // The connection is created on first use, then connected at the mission's home
                // position.
                MavConnection ??= new VehicleConnection();
                MavConnection.Connect(Mission.HomePosition.lat, Mission.HomePosition.lng);
                _dockMap.Map.Invalidate();
            });
            MenuPath("Vehicle").DropDownItems.Add("Disconnect", null, (s, e) => { MavConnection?.Disconnect(); _dockMap.Map.Invalidate(); });
            // Ctrl+Z undoes the last mission change.
            MenuPath("Edit").DropDownItems.Add(new ToolStripMenuItem("Undo", null, (s, e) => Mission.Undo(), Keys.Control | Keys.Z));

            ItemList.SelectedIndexChanged += (s, e) => { if (!_refreshing) ShowEditor(); };
            // Every mission change refreshes the list and repaints the map. Only a Restore
            // rebuilds the editor; other changes leave the editor's controls in place.
            Mission.MissionUpdated += (id, action) =>
            {
                RefreshList();
                _dockMap.Map.Invalidate();
                if (action == Mission.Action.Restore) ShowEditor();
            };
            LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"));
        }

        /// <summary>
        /// Translates the selected rows into item ids through _listIds, so it is only valid while
        /// the rows match _listIds.
        /// </summary>
        public int[] SelectedIds => ItemList.SelectedIndices.Cast<int>().Select(i => _listIds[i]).ToArray();

        /// <summary>
        /// Finds a top-level menu by its exact text, or creates one at the end of the bar; plugins
        /// use this to get their menus.
        /// </summary>
        private ToolStripMenuItem MenuPath(string title)
        {
            var menu = MenuBar.Items.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Text == title);
            if (menu == null) MenuBar.Items.Add(menu = new ToolStripMenuItem(title));
            return menu;
        }

        /// <summary>Lists the items, then the fences, and keeps the selection by id.</summary>
        private void RefreshList()
        {
            // The ids are read before the rows are cleared, because clearing loses the selection.
            var selected = SelectedIds;
            _refreshing = true;
            ItemList.BeginUpdate();
            ItemList.Items.Clear();
            _listIds.Clear();
            foreach (var item in Mission.Items.Concat(Mission.Fences))
            {
                var w = item.Waypoint;
                // Surveys show as SURVEY, and known commands show their name without the MAV_CMD_
                // prefix; for example, 16 shows as NAV_WAYPOINT. Any other id shows as its number.
                string name = item is SurveyMissionItem ? "SURVEY" : Enum.IsDefined(typeof(MAV_CMD), w.id) ? ((MAV_CMD)w.id).ToString().Replace("MAV_CMD_", "") : w.id.ToString();
                ItemList.Items.Add($"{_listIds.Count + 1}: {name}  {w.lat:0.000000}, {w.lng:0.000000}  alt {w.alt}  [{w.p1} {w.p2} {w.p3} {w.p4}]");
                // _listIds.Count is still this new row's index here, so the row is reselected
                // before its id is appended.
                if (selected.Contains(item.Id)) ItemList.SetSelected(_listIds.Count, true);
                _listIds.Add(item.Id);
            }
            ItemList.EndUpdate();
            _refreshing = false;
        }

        /// <summary>Puts the editor for the selected items' command into the editor panel.</summary>
        public void ShowEditor()
        {
            // The old editor rows are copied to a list first, because disposing a control removes
            // it from the collection being iterated.
            foreach (Control old in EditorPanel.Controls.Cast<Control>().ToList()) old.Dispose();
            // Ids that Mission.Find no longer resolves are dropped; with nothing left, the panel
            // stays empty.
            var items = SelectedIds.Select(Mission.Find).Where(i => i != null).ToList();
            if (items.Count == 0) return;
            var item = items[0];
            var wp = item.Waypoint;
            // The first selected item picks the editor. Only the waypoint/takeoff editor gets
            // every selected non-survey waypoint or takeoff id; all other editors get the first
            // item only. The four fence commands are numbered consecutively, so one range covers
            // them all.
            Control[] rows = item is SurveyMissionItem survey ? UI_SurveyGrid.GenerateControls(item.Id, survey, ref L) : (MAV_CMD)wp.id switch
            {
                MAV_CMD.MAV_CMD_NAV_WAYPOINT or MAV_CMD.MAV_CMD_NAV_TAKEOFF => UI_Waypoint.GenerateControls(items.Where(i => !(i is SurveyMissionItem) && (i.Waypoint.id == (ushort)MAV_CMD.MAV_CMD_NAV_WAYPOINT || i.Waypoint.id == (ushort)MAV_CMD.MAV_CMD_NAV_TAKEOFF)).Select(i => i.Id).ToArray(), wp, ref L),
                MAV_CMD.MAV_CMD_NAV_LOITER_TO_ALT => UI_LoiterAltitude.GenerateControls(item.Id, wp, ref L),
                MAV_CMD.MAV_CMD_NAV_LAND => UI_LandMode.GenerateControls(item.Id, wp, ref L),
                MAV_CMD.MAV_CMD_NAV_DELAY => UI_DelayTime.GenerateControls(item.Id, wp, ref L),
                MAV_CMD.MAV_CMD_DO_CHANGE_SPEED => UI_DoChangeSpeed.GenerateControls(item.Id, wp, ref L),
                MAV_CMD.MAV_CMD_DO_JUMP => UI_DoJump.GenerateControls(item.Id, wp, ref L),
                MAV_CMD.MAV_CMD_DO_SET_CAM_TRIGG_DIST => UI_DoSetCameraTrigger.GenerateControls(item.Id, wp, ref L),
                MAV_CMD.MAV_CMD_DO_DIGICAM_CONTROL => UI_DoDigicamControl.GenerateControls(item.Id, wp, ref L),
                MAV_CMD.MAV_CMD_DO_VTOL_TRANSITION => UI_VtolTransitionMode.GenerateControls(item.Id, wp, ref L),
                >= MAV_CMD.MAV_CMD_NAV_FENCE_POLYGON_VERTEX_INCLUSION and <= MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION => UI_GeofenceMode.GenerateControls(item.Id, wp, ref L),
                _ => UI_UnknownCommand.GenerateControls(item.Id, wp, ref L),
            };
            EditorPanel.Controls.AddRange(rows);
        }

        /// <summary>Runs the loiter wizard around home as one change of the mission.</summary>
        public void RunLoiterWizard(double bearing_deg, double altitude_m, bool clockwise)
        {
            // The wizard's pattern is laid out from the mission's home position.
            var home = new PointLatLng(Mission.HomePosition.lat, Mission.HomePosition.lng);
            Mission.Batch(() => new MissionWizard(_dockMap, Mission).DoMissionWizardLoiterTemplate1(home, bearing_deg, altitude_m, clockwise));
        }

        private void AskLoiterWizard()
        {
            var dialog = new Form { Text = L.GetResourceValue("Loiter mission wizard"), Width = 420, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog };
            // The bearing accepts 0 to 359 and steps by 10. The altitude starts at 100, accepts 35
            // to 1000 and also steps by 10.
            var bearing = new SingleRowTextBox(L.GetResourceValue("Takeoff/landing bearing (deg):"), 0, 0, 359, 10);
            var altitude = new SingleRowTextBox(L.GetResourceValue("Loiter altitude (m):"), 100, 35, 1000, 10);
            var clockwise = new SingleRowCheckBox(L.GetResourceValue("Turn:"), L.GetResourceValue("Clockwise"), true);
            var buttons = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true);
            // Apply reads the rows' last accepted values, runs the wizard and closes the dialog;
            // Cancel only closes it.
            buttons.OnApplyPressed += (s, e) => { RunLoiterWizard(bearing.Value, altitude.Value, clockwise.IsChecked); dialog.Close(); };
            buttons.OnCancelPressed += (s, e) => dialog.Close();
            dialog.Controls.AddRange(new Control[] { buttons, clockwise, altitude, bearing });
            // Modal: the main window waits until the dialog closes.
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Loads every public IPlugin class in the folder's DLLs: RunOnStart now, a menu item
        /// titled Name under MenuPath that calls Run, and a widget's window beside the editor.
        /// </summary>
        public void LoadPlugins(string folder)
        {
            // Without a Plugins folder, nothing is loaded.
            if (!Directory.Exists(folder)) return;
            foreach (var dll in Directory.GetFiles(folder, "*.dll"))
                foreach (var type in Assembly.LoadFrom(dll).GetExportedTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
                {
                    // Every public, concrete class implementing IPlugin is built through its
                    // parameterless constructor. A DLL that fails to load, or a constructor that
                    // throws, makes LoadPlugins throw, and so the MainView constructor.
                    var plugin = (IPlugin)Activator.CreateInstance(type);
                    Plugins.Add(plugin);
                    plugin.RunOnStart();
                    // Each plugin gets a menu entry under its own MenuPath title; that top-level
                    // menu is created if it does not exist yet.
                    MenuPath(plugin.MenuPath).DropDownItems.Add(plugin.Name, null, (s, e) => plugin.Run());
                    if (plugin.isWidget && plugin.pluginUI != null)
                    {
                        // A widget's control is docked to the bottom of the side panel, below the
                        // editor.
                        plugin.pluginUI.Dock = DockStyle.Bottom;
                        _side.Controls.Add(plugin.pluginUI);
                    }
                }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Every loaded plugin's RunOnClose runs before the base class finishes closing.
            foreach (var plugin in Plugins) plugin.RunOnClose();
            base.OnFormClosed(e);
        }
    }
}
