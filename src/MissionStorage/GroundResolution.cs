using System;

namespace torsaFen.MissionStorage
{
    /// <summary>
    /// Per-image camera geometry and the distances derived from it for grid generation.
    /// </summary>
    [Serializable]
    public struct GroundResolution 
    {
        //ground resolution
        public double Pix; //pixel size in microns
        public double MP; //Megapixel
        public double GSD; //Ground sampling distance m/pix
        /// <summary>
        /// The same value as GSD, scaled by 100.
        /// </summary>
        public double GSD_CM; //Ground sampling distance cm/pix
        public double GroundResWidth; //Ground resolution in meters
        public double GroundResHeight; //Ground resolution in meters
        public double FootprintSquareMeter; //Coverage per image in meters
        public double ImageAngleAlpha; //Angle from vertical axis where points on the ground are not yet covered
        public double ImageAngleBeta; //Angle from vertical axis where points on the ground are exactly at the correct GSD
        //distances
        public double OverlapDistance; //In meters
        public double SidelapDistance; //In meters

        //mission generation
        public double TriggerDistance; //In meters
        public double Spacing; //In meters
    }
}
