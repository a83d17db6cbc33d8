/*
 * Covers the mission model: the loiter wizard's output, point projection, snapshot and restore,
 * insertion order and undo.
 */
using System;
using System.Linq;
using GMap.NET;
using Localization;
using torsaFen.Forms;
using torsaFen.Forms.CustomControls.MissionElementUi;
using torsaFen.MissionStorage;
using Utilities;
using Xunit;
using static torsaFen.Tests.Ui;

namespace torsaFen.Tests
{
    public class MissionTests
    {
        /// <summary>
        /// Flat approximation of the distance in metres from (lat, lng) to a waypoint. It uses
        /// 111320 m per degree and shrinks longitude by the cosine of latitude, which is close
        /// enough for rounding to whole metres.
        /// </summary>
        static double Metres(double lat, double lng, Locationwp b) =>
            Math.Sqrt(Math.Pow((b.lat - lat) * 111320, 2) + Math.Pow((b.lng - lng) * 111320 * Math.Cos(lat * Math.PI / 180), 2));

        /// <summary>
        /// Expected order: takeoff, two waypoints, a loiter, the landing start marker, eight
        /// waypoints and the landing. Takeoff sits 150 m from home at altitude 35, and the loiter
        /// has p1 300, p3 150 and altitude 100. The approach points lie 260, 210 and 0 m from home,
        /// to its west.
        /// </summary>
        [Fact]
        public void LoiterWizardBuildsTheMissionInFlyingOrder()
        {
            var mission = Reset();
            new MissionWizard(MainView._dockMap, mission).DoMissionWizardLoiterTemplate1(new PointLatLng(47, 8), 90, 100, true);
            var wps = mission.Items.Select(i => i.Waypoint).ToList();
            Assert.Equal(new ushort[] { 22, 16, 16, 19, 189, 16, 16, 16, 16, 16, 16, 16, 16, 21 }, wps.Select(w => w.id));
            Assert.Equal(150, Metres(47, 8, wps[0]), 0);
            Assert.Equal(35, wps[0].alt);
            Assert.Equal(new[] { 300f, 150f, 100f }, new[] { wps[3].p1, wps[3].p3, wps[3].alt });
            Assert.Equal(wps[5].lat, wps[4].lat);
            Assert.Equal(new[] { 260d, 210d, 0d }, wps.Skip(11).Select(w => Math.Round(Metres(47, 8, w))));
            Assert.True(wps[11].lng < 8);
        }

        [Fact]
        public void NewposGoesAlongTheBearingAndClimbs()
        {
            // 111319.49 m is one degree of arc on the 6378137 m sphere, so heading east from (0,
            // 0) gives longitude 1, and the climb adds 5 m.
            var p = new PointLatLngAlt(0, 0, 10).newpos(90, 111319.49, 5);
            Assert.Equal(new[] { 0, 1, 15d }, new[] { Math.Round(p.Lat, 6), Math.Round(p.Lng, 6), p.Alt });
            var north = new PointLatLngAlt(60, 8, 0).newpos(0, 1000, 0);
            Assert.Equal(60.008983, north.Lat, 6);
        }

        /// <summary>
        /// Save copies the waypoints deeply. Editing after Save or after Restore changes neither
        /// the memento nor a later restore, and Restore also drops a fence added since.
        /// </summary>
        [Fact]
        public void RestoredSnapshotIsUntouchedByLaterEdits()
        {
            var originator = new MissionOriginator();
            originator._waypoints.Add(new GenericMissionItem { Id = 1, Waypoint = new Locationwp { alt = 50 } });
            var memento = originator.Save();
            originator._waypoints[0].Waypoint.alt = 80;
            originator.Restore(memento);
            Assert.Equal(50, originator._waypoints[0].Waypoint.alt);
            originator._waypoints[0].Waypoint.alt = 90;
            originator._geofences.Add(new GeoFence());
            originator.Restore(memento);
            Assert.Equal(50, originator._waypoints[0].Waypoint.alt);
            Assert.Empty(originator._geofences);
            Assert.Equal(50, memento.GetState()._waypoints[0].Waypoint.alt);
        }

        /// <summary>
        /// Each insert goes before the item the previous insert placed, so c lands before b, d
        /// lands before c, and the order is a, d, c, b.
        /// </summary>
        [Fact]
        public void InsertWaypointBeforeGoesBeforeTheCurrentItem()
        {
            var mission = Reset();
            int a = Add(16), b = Add(21);
            int c = mission.InsertWaypointBefore(new PointLatLngAlt(1, 1, 1));
            int d = mission.InsertWaypointBefore(new PointLatLngAlt(2, 2, 2));
            Assert.Equal(new[] { a, d, c, b }, mission.Items.Select(i => i.Id));
        }

        /// <summary>
        /// The Apply and the original Add are one undo step each. A third Undo has nothing left and
        /// returns false.
        /// </summary>
        [Fact]
        public void UndoTakesBackOneApply()
        {
            var mission = Reset();
            int id = Add(31, p2: 100, alt: 100);
            var L = new LanguageProvider();
            var rows = UI_LoiterAltitude.GenerateControls(id, Wp(id), ref L);
            Type(Box(rows, "Loiter radius"), 300);
            Type(Box(rows, "Altitude"), 70);
            Press(rows, "Apply");
            Assert.True(mission.Undo());
            Assert.Equal(new[] { 100f, 100f }, new[] { Wp(id).p2, Wp(id).alt });
            Assert.True(mission.Undo());
            Assert.Empty(mission.Items);
            Assert.False(mission.Undo());
            Assert.Empty(mission.Items);
        }
    }
}
