using System;
using System.Collections.Generic;

namespace torsaFen.MissionStorage
{
    /// <summary>
    /// Represents an originator in the Memento pattern, encapsulating the state to be saved and restored.
    /// </summary>
    [Serializable]
    public class MissionOriginator
    {
        /// <summary>
        /// The three lists are public fields, so any holder of this object can replace or mutate
        /// them between Save and Restore.
        /// </summary>
        public List<GenericMissionItem> _waypoints;
        public List<GeoFence> _geofences;
        public List<RallyPoint> _rallypoints;

        /// <summary>
        /// Initializes a new instance of the <see cref="MissionOriginator"/> class.
        /// </summary>
        public MissionOriginator()
        {
            _waypoints = new List<GenericMissionItem>();
            _geofences = new List<GeoFence>();
            _rallypoints = new List<RallyPoint>();
        }

        /// <summary>
        /// Saves the current state of the mission into a memento.
        /// </summary>
        /// <returns>A memento containing the state of the mission.</returns>
        public IMemento Save()
        {
            return new ConcreteMemento(this);
        }

        /// <summary>
        /// Restores the state of the mission from a memento.
        /// </summary>
        /// <param name="memento">The memento containing the state to restore.</param>
        public void Restore(IMemento memento)
        {
            // Restore reads state only from ConcreteMemento; any other IMemento leaves all three
            // lists unchanged without error.
            if (memento is ConcreteMemento)
            {
                var state = memento.GetState();
                // Deep copies keep later edits to the restored lists from altering the memento, so
                // one memento can be restored more than once.
                _waypoints = Common.DeepCopy(state._waypoints);
                _geofences = Common.DeepCopy(state._geofences);
                _rallypoints = Common.DeepCopy(state._rallypoints);

            }
        }
    }
}
