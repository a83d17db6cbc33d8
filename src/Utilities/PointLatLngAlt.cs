/*
 * Holds a latitude, longitude and altitude in degrees and metres, and projects a new point a given
 * distance and bearing away on a sphere.
 */
using System;

namespace Utilities
{
    [Serializable]
    public class PointLatLngAlt
    {
        /// <summary>
        /// Sphere radius in metres. newpos divides distances by it, so 111319.49 m east from (0, 0)
        /// comes out as one degree of longitude.
        /// </summary>
        const double EarthRadius = 6378137;

        public double Lat { get; set; }
        public double Lng { get; set; }
        public double Alt { get; set; }

        public PointLatLngAlt(double lat, double lng, double alt)
        {
            Lat = lat;
            Lng = lng;
            Alt = alt;
        }

        /// <summary>
        /// The point distance_m away along bearing_deg on the sphere, climb_m higher.
        /// </summary>
        public PointLatLngAlt newpos(double bearing_deg, double distance_m, double climb_m)
        {
            // d is the angular distance in radians and b is the bearing in radians, clockwise from
            // north.
            double d = distance_m / EarthRadius, b = bearing_deg * Math.PI / 180;
            double lat1 = Lat * Math.PI / 180, lng1 = Lng * Math.PI / 180;
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(b));
            double lng2 = lng1 + Math.Atan2(Math.Sin(b) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            return new PointLatLngAlt(lat2 * 180 / Math.PI, lng2 * 180 / Math.PI, Alt + climb_m);
        }
    }
}
