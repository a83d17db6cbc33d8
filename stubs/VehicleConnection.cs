// Stand-in for the vehicle and its MAVLink link (a device, not rebuilt here). Once connected the
// vehicle stands disarmed where it was put (home); a go-to command moves it to the target.
namespace torsaFen.SeldaTra
{
    public class VehicleState
    {
        public bool IsVehicleArmed { get; set; }
        public double VehicleLatitude { get; set; }
        public double VehicleLongitude { get; set; }
        public double LoiterRadius { get; set; }
    }

    public class VehicleConnection
    {
        public bool IsConnected { get; private set; }
        public VehicleState CurrentState { get; } = new VehicleState();

        public void Connect(double lat, double lng)
        {
            CurrentState.VehicleLatitude = lat;
            CurrentState.VehicleLongitude = lng;
            IsConnected = true;
        }

        public void Disconnect() => IsConnected = false;

        /// <summary>Guided go-to: the vehicle flies to lat, lng and loiters there at radius.</summary>
        public void GoTo(double lat, double lng, float radius)
        {
            if (!IsConnected) return;
            CurrentState.VehicleLatitude = lat;
            CurrentState.VehicleLongitude = lng;
            CurrentState.LoiterRadius = radius;
        }
    }
}
