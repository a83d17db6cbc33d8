using System;

namespace torsaFen.MissionStorage
{
    /// <summary>
    /// A deep copy of the mission's lists taken when it was made, so later edits leave it as it was.
    /// </summary>
    [Serializable]
    public class ConcreteMemento : IMemento
    {
        private readonly MissionOriginator _state;
        private readonly DateTime _date;

        public ConcreteMemento(MissionOriginator state)
        {
            _state = Common.DeepCopy(state);
            _date = DateTime.Now;
        }

        public MissionOriginator GetState() => _state;

        public DateTime GetDate() => _date;
    }
}
