/*
 * Connection setup structs and a power-management contract. A ConnectionConfig holds UavSystem
 * entries, each with endpoints and serial channels; every address, port, baud and ID is a string,
 * parsed wherever used. IPowerManager lists plans, reports charging and charge, and switches the
 * active plan.
 */
using System.Collections.Generic;

namespace torsaFen.SeldaTra
{
    public struct ConnectionConfig 
    {
        public string Name;
        /// <summary>
        /// Copying this struct copies the list reference, so copies share one list.
        /// </summary>
        public List<UavSystem> Uavs;
        public string Address;
        public string Port;
        public string ListeningPort;
        public string Key;
        public string SystemID;
    }

    public struct UavSystem 
    {
        public string UavSystemName;
        public List<ConnectionEndpoint> Endpoints;
        public List<ConnectionChannel> Channels;
    }
    public struct ConnectionEndpoint 
    {
        public string Address;
        public string Port;
        public string ListeningPort;
        public string Key;
        public string SystemID;
    }

    public struct ConnectionChannel 
    {
        public string SerialPort;
        public string SerialBaud;
        public string Direction;
        public string SystemID;
    }

    public interface IPowerManager
    {
        List<PowerPlan> GetPlans();
        bool IsCharging();
        PowerPlan GetCurrentPlan();
        int GetChargeValue();
        void SetActive(PowerPlan plan);
        void OpenControlPanel();
    }
}
