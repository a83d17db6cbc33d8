/*
 * Saved mission snapshot contract: returns stored originator state and its date.
 */
using System;

namespace torsaFen.MissionStorage
{
    public interface IMemento
    {
        MissionOriginator GetState();

        DateTime GetDate();
    }
}
