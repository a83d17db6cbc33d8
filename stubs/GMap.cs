// Stand-in for the GMap.NET map library (not served by any registry here). The map control is
// no renderer: it draws a plain background and only projects between screen pixels and
// latitude/longitude (spherical Mercator); the owner paints on top of it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GMap.NET
{
    [Serializable]
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
    }
}

namespace GMap.NET.WindowsForms
{
    public class GMapControl : Control
    {
        public PointLatLng Position { get; set; }
        public double Zoom { get; set; } = 15;

        public GMapControl()
        {
            DoubleBuffered = true;
            BackColor = Color.FromArgb(60, 70, 60);
        }

        double WorldSize => 256 * Math.Pow(2, Zoom);

        PointF ToWorld(PointLatLng p)
        {
            double s = Math.Sin(p.Lat * Math.PI / 180);
            return new PointF((float)((p.Lng + 180) / 360 * WorldSize),
                (float)((0.5 - Math.Log((1 + s) / (1 - s)) / (4 * Math.PI)) * WorldSize));
        }

        public PointF FromLatLngToLocal(PointLatLng p)
        {
            PointF w = ToWorld(p), c = ToWorld(Position);
            return new PointF(w.X - c.X + Width / 2f, w.Y - c.Y + Height / 2f);
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            PointF c = ToWorld(Position);
            double wx = c.X + x - Width / 2.0, wy = c.Y + y - Height / 2.0;
            double n = Math.PI - 2 * Math.PI * wy / WorldSize;
            return new PointLatLng(Math.Atan(Math.Sinh(n)) * 180 / Math.PI, wx / WorldSize * 360 - 180);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            Zoom = Math.Max(2, Math.Min(21, Zoom + Math.Sign(e.Delta)));
            Invalidate();
            base.OnMouseWheel(e);
        }
    }
}
