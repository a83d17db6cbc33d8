namespace Utilities
{
    /// <summary>
    /// Converts between the autopilot's units (m, m/s) and the units shown: metric (m, m/s) or
    /// imperial (ft, mph).
    /// </summary>
    public class UnitsConverter
    {
        const double FeetPerMetre = 3.28083989501312;
        const double MphPerMetrePerSecond = 2.23693629205440;

        public bool Imperial { get; set; }

        public string GetDistanceUnits => Imperial ? "ft" : "m";
        public string GetSpeedUnits => Imperial ? "mph" : "m/s";

        public double DistanceToDisplayUnits(double metres) => Imperial ? metres * FeetPerMetre : metres;
        public double DistanceToApUnits(double shown) => Imperial ? shown / FeetPerMetre : shown;
        public double SpeedToDisplayUnits(double metresPerSecond) => Imperial ? metresPerSecond * MphPerMetrePerSecond : metresPerSecond;
        public double SpeedToApUnits(double shown) => Imperial ? shown / MphPerMetrePerSecond : shown;
    }
}
