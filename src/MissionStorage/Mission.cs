using System.Collections.Generic;
using System.Linq;
using MavLinkNet;
using Utilities;
using static TorsaFenLib.DProtocolHelpers;

namespace torsaFen.MissionStorage
{
    /// <summary>
    /// The mission being planned. Its items, fences and rally points live in a MissionOriginator;
    /// as the caretaker, the mission keeps a snapshot of each announced change, and Undo goes back
    /// one. A trailing hold flag keeps a change unannounced because another call follows.
    /// </summary>
    public class Mission
    {
        public enum Action { Add, Modify, Restore }

        public delegate void MissionUpdateHandler(int id, Action action);

        /// <summary>Raised once a change is announced, so the map and the list redraw.</summary>
        public event MissionUpdateHandler MissionUpdated;

        private MissionOriginator _state = new MissionOriginator();
        private readonly Stack<IMemento> _history = new Stack<IMemento>();
        private int _nextId = 1;
        private int _currentId = -1;
        private int _batch;

        public Mission()
        {
            _history.Push(_state.Save());
        }

        public List<GenericMissionItem> Items => _state._waypoints;
        public List<GeoFence> Fences => _state._geofences;
        public int WaypointCount => Items.Count;
        public Locationwp HomePosition { get; set; }

        public GenericMissionItem Find(int id) =>
            Items.FirstOrDefault(i => i.Id == id) ?? Fences.FirstOrDefault(f => f.Id == id);

        /// <summary>Adds an item (a GeoFence goes to the fences); it becomes the current item.</summary>
        public int Add(GenericMissionItem item)
        {
            item.Id = _nextId++;
            if (item is GeoFence fence) Fences.Add(fence);
            else
            {
                Items.Add(item);
                _currentId = item.Id;
            }
            ForceMissionUpdate(item.Id, Action.Add);
            return item.Id;
        }

        /// <summary>
        /// Inserts a waypoint before the current item (the one last added or inserted), or at the
        /// end when there is none; the new waypoint becomes the current item.
        /// </summary>
        public int InsertWaypointBefore(PointLatLngAlt point)
        {
            int index = Items.FindIndex(i => i.Id == _currentId);
            var item = new GenericMissionItem
            {
                Id = _nextId++,
                Waypoint = new Locationwp { id = (ushort)MAV_CMD.MAV_CMD_NAV_WAYPOINT, lat = point.Lat, lng = point.Lng, alt = (float)point.Alt, frame = (byte)MavFrame.GlobalRelativeAlt }
            };
            Items.Insert(index < 0 ? Items.Count : index, item);
            _currentId = item.Id;
            ForceMissionUpdate(item.Id, Action.Add);
            return item.Id;
        }

        /// <summary>Runs several changes as one: one announcement, one undo step.</summary>
        public void Batch(System.Action changes)
        {
            _batch++;
            try { changes(); }
            finally { _batch--; }
            ForceMissionUpdate(-1, Action.Modify);
        }

        /// <summary>Announces a change: a snapshot is kept for Undo and listeners redraw.</summary>
        public void ForceMissionUpdate(int id, Action action)
        {
            if (_batch > 0) return;
            _history.Push(_state.Save());
            MissionUpdated?.Invoke(id, action);
        }

        /// <summary>Goes back to the state before the last announced change; false when none.</summary>
        public bool Undo()
        {
            if (_history.Count < 2) return false;
            _history.Pop();
            _state.Restore(_history.Peek());
            MissionUpdated?.Invoke(-1, Action.Restore);
            return true;
        }

        private void Change(int id, bool hold, System.Action<GenericMissionItem> edit)
        {
            var item = Find(id);
            if (item == null) return;
            edit(item);
            if (!hold) ForceMissionUpdate(id, Action.Modify);
        }

        /// <summary>Sets the four parameters; NaN leaves that parameter as it is.</summary>
        public void ModifyParams(int id, float p1, float p2, float p3, float p4, bool hold = false) => Change(id, hold, i =>
        {
            if (!float.IsNaN(p1)) i.Waypoint.p1 = p1;
            if (!float.IsNaN(p2)) i.Waypoint.p2 = p2;
            if (!float.IsNaN(p3)) i.Waypoint.p3 = p3;
            if (!float.IsNaN(p4)) i.Waypoint.p4 = p4;
        });

        public void ModifyParam1(int id, float value, bool hold = false) => ModifyParams(id, value, float.NaN, float.NaN, float.NaN, hold);

        public void ModifyParam2(int id, float value, bool hold = false) => ModifyParams(id, float.NaN, value, float.NaN, float.NaN, hold);

        public void ModifyPosition(int id, PointLatLngAlt point, bool hold = false, bool keepAltitude = false) => Change(id, hold, i =>
        {
            i.Waypoint.lat = point.Lat;
            i.Waypoint.lng = point.Lng;
            if (!keepAltitude) i.Waypoint.alt = (float)point.Alt;
        });

        public void ModifyAltitude(int id, float alt, bool hold = false) => Change(id, hold, i => i.Waypoint.alt = alt);

        public void ModifyWaypointFrame(int id, MavFrame frame, bool hold) => Change(id, hold, i => i.Waypoint.frame = (byte)frame);

        public void ModifyCommand(int id, ushort command) => Change(id, false, i => i.Waypoint.id = command);

        public GeoFence GetFence(int id) => Fences.FirstOrDefault(f => f.Id == id);

        /// <summary>Switches a fence between inclusion and exclusion, polygon or circle alike.</summary>
        public void ModifyFence(int id, bool exclusion) => Change(id, false, i =>
        {
            bool circle = i.Waypoint.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_INCLUSION || i.Waypoint.id == (ushort)MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION;
            i.Waypoint.id = (ushort)(circle
                ? exclusion ? MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_EXCLUSION : MAV_CMD.MAV_CMD_NAV_FENCE_CIRCLE_INCLUSION
                : exclusion ? MAV_CMD.MAV_CMD_NAV_FENCE_POLYGON_VERTEX_EXCLUSION : MAV_CMD.MAV_CMD_NAV_FENCE_POLYGON_VERTEX_INCLUSION);
        });

        /// <summary>Stores the fence record for the item.</summary>
        public void ModifyFence(int id, GeoFence fence)
        {
            int index = Fences.FindIndex(f => f.Id == id);
            if (index < 0) return;
            fence.Id = id;
            Fences[index] = fence;
            ForceMissionUpdate(id, Action.Modify);
        }
    }
}
