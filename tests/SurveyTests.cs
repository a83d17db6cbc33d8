/*
 * Checks survey grid generation on a 400 m square. The tests cover camera presets that turn
 * altitude and overlap into spacing and trigger distance, imperial display, lane layout and order,
 * and footprints, calibration and the terrain frame. Lanes runs Update and reduces the grid's
 * plain waypoints to whole metres east and north of the square's corner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GMap.NET;
using Localization;
using torsaFen.Forms;
using torsaFen.Forms.CustomControls;
using torsaFen.Forms.CustomControls.MissionElementUi;
using torsaFen.MissionStorage;
using Utilities;
using Xunit;
using static torsaFen.Tests.Ui;

namespace torsaFen.Tests
{
    public class SurveyTests
    {
        /// <summary>
        /// Metres per degree of latitude on the 6378137 m sphere. It is also used for longitude
        /// after scaling by the cosine of 47°.
        /// </summary>
        const double MetresPerDegree = 111319.49;
        LanguageProvider L = new LanguageProvider();

        /// <summary>A 400 m square from (47, 8) north and east, lanes north-south 100 m apart.</summary>
        static SurveyMissionItem Square() => new SurveyMissionItem
        {
            Polygon = new List<PointLatLng> { new PointLatLng(47, 8), new PointLatLng(47, 8 + Lng(400)), new PointLatLng(47 + 400 / MetresPerDegree, 8 + Lng(400)), new PointLatLng(47 + 400 / MetresPerDegree, 8) },
            Spacing = 100, Overshoot = 0, TrigDist = 50, Altitude = 100, Altitude2 = 60
        };

        /// <summary>
        /// Converts metres east into degrees of longitude at latitude 47, so 400 m gives about
        /// 0.00527°.
        /// </summary>
        static double Lng(double metres) => metres / (MetresPerDegree * Math.Cos(47 * Math.PI / 180));

        static List<(double X, double Y)> Lanes(SurveyMissionItem s, out List<Locationwp> wps)
        {
            s.Update();
            // Only command 16 items count as lane points, so trigger and calibration items do not
            // shift the indexes.
            wps = s.Grid.Where(w => w.id == 16).ToList();
            return wps.Select(w => (Math.Round((w.lng - 8) * MetresPerDegree * Math.Cos(47 * Math.PI / 180)), Math.Round((w.lat - 47) * MetresPerDegree))).ToList();
        }

        /// <summary>
        /// The first preset sets spacing to 58.75 m and builds 28 grid items. At altitude 200
        /// spacing becomes 117.5 m and trigger distance 58.5 m, with sidelap 60 and overlap 70.
        /// Angle 90 makes the first lane run east-west, so its first two points share a latitude.
        /// </summary>
        [Fact]
        public void PresetAndApplyRegenerateTheGrid()
        {
            Reset();
            var survey = Square();
            int id = MainView.Mission.Add(survey);
            var rows = UI_SurveyGrid.GenerateControls(id, survey, ref L);
            Row<SingleRowComboBox>(rows).SelectedIndex = 0;
            Assert.Equal("2.45", rows.OfType<SingleRowTable>().First().Value);
            Assert.Equal(58.75, Box(rows, "Spacing").Value, 2);
            Assert.Equal(7 * 4, survey.Grid.Count);

            Type(Box(rows, "Altitude Relative"), 200);
            Type(Box(rows, "Angle"), 90);
            Press(rows, "Apply");
            Assert.Equal(new[] { 117.5, 58.5 }, new[] { survey.Spacing, survey.TrigDist });
            Assert.Equal(new[] { 60, 70 }, new[] { survey.Camera.Sidelap, survey.Camera.Overlap });
            Assert.Equal(survey.Grid[0].lat, survey.Grid.First(w => w.id == 16 && w.lng != survey.Grid[0].lng).lat);
        }

        /// <summary>
        /// With overlap and sidelap at zero, 100 m shows as 328.084 ft, and 164 ft stores 49.99 m
        /// while trigger distance stays 50. Cancel brings back 164 and a turnaround of 0. After a
        /// preset, 117.5 m and 58.5 m show as 385.5 and 191.9 ft.
        /// </summary>
        [Fact]
        public void ImperialSurveyRowsShowFeetAndStoreMetres()
        {
            Reset(imperial: true);
            var survey = Square();
            survey.Camera.Sidelap = survey.Camera.Overlap = 0;
            int id = MainView.Mission.Add(survey);
            var rows = UI_SurveyGrid.GenerateControls(id, survey, ref L);
            Assert.Equal(328.084, Box(rows, "Spacing (ft)").Value, 3);
            Type(Box(rows, "Spacing"), 164);
            Press(rows, "Apply");
            Assert.Equal(49.99, survey.Spacing, 2);
            Assert.Equal(50, survey.TrigDist, 4);
            Type(Box(rows, "Turnaround"), 400);
            Press(rows, "Cancel");
            Assert.Equal(new[] { 164, 0d }, new[] { Box(rows, "Spacing").Value, Box(rows, "Turnaround").Value });

            Row<SingleRowComboBox>(rows).SelectedIndex = 0;
            Type(Box(rows, "Sidelap"), 60);
            Type(Box(rows, "Overlap"), 70);
            Type(Box(rows, "Altitude Relative"), 200);
            Press(rows, "Apply");
            Assert.Equal(new[] { 117.5, 58.5 }, new[] { survey.Spacing, survey.TrigDist });
            Assert.Equal(new[] { 385.5, 191.9 }, new[] { Box(rows, "Spacing").Value, Box(rows, "Trigger").Value }.Select(v => Math.Round(v, 1)));
        }

        /// <summary>
        /// At 120 m with 80% overlap, trigger distance is 20% of the footprint height and spacing
        /// is 40% of its width. GetOverlap and GetSidelap read these back as 80 and 60, and the
        /// rounding keeps four significant figures. The lidar preset switches the payload type and
        /// gives a recommended height of 50.
        /// </summary>
        [Fact]
        public void CameraFiguresFollowThePresetAndAltitude()
        {
            var survey = new SurveyMissionItem { Altitude = 120 };
            survey.Camera.CameraPresetName = "Sony RX1R II 35mm";
            survey.Camera.Overlap = 80;
            survey.UpdateCameraSettings();
            var g = survey.GroundRes;
            Assert.Equal(new[] { 4.515, 42.18, 1.548, 123.1, 82.29 }, new[] { g.Pix, g.MP, g.GSD_CM, g.GroundResWidth, g.GroundResHeight }.Select(v => Math.Round(v, 3 - (int)Math.Log10(v))));
            Assert.Equal(g.GroundResHeight * 0.2, survey.TrigDist, 9);
            Assert.Equal(g.GroundResWidth * 0.4, survey.Spacing, 9);
            Assert.Equal(80, survey.Camera.GetOverlap((float)survey.TrigDist, g.GroundResHeight));
            Assert.Equal(60, survey.Camera.GetSidelap(survey.Spacing, g.GroundResWidth));

            survey.Camera.CameraPresetName = "Lidar 70 deg";
            Assert.Equal(PhotoCamera.PayloadType.Lidar, survey.Camera.payloadType);
            Assert.Equal(50, survey.Camera.maxRecomendedHeight);
        }

        /// <summary>
        /// Spacing 100 puts lanes 50, 150, 250 and 350 m east, flown north and south in turn. At
        /// angle 90 the lanes run east-west from the north side, and overshoot 20 adds points 20 m
        /// beyond each edge.
        /// </summary>
        [Fact]
        public void LanesCoverThePolygonBackAndForth()
        {
            var lanes = Lanes(Square(), out _);
            Assert.Equal(new (double, double)[] { (50, 0), (50, 400), (150, 400), (150, 0), (250, 0), (250, 400), (350, 400), (350, 0) }, lanes);

            var survey = Square();
            survey.Overshoot = 20;
            survey.Angle = 90;
            Assert.Equal(new (double, double)[] { (-20, 350), (0, 350), (400, 350), (420, 350), (420, 250) }, Lanes(survey, out _).Take(5));
        }

        /// <summary>
        /// The cross pattern adds a second pass of eight points starting at (0, 350), all at
        /// Altitude2 60. Switching the start point reverses the whole order, and lane separation 1
        /// flies the lanes at 50, 250, 350, 150.
        /// </summary>
        [Fact]
        public void CrossPatternSwapAndLaneSeparationOrderTheLanes()
        {
            var survey = Square();
            survey.DoCrosspattern = true;
            var lanes = Lanes(survey, out var wps);
            Assert.Equal(16, lanes.Count);
            Assert.Equal((0, 350), lanes[8]);
            Assert.All(wps.Skip(8), w => Assert.Equal(60, w.alt));

            survey.SwitchGridStartPoint();
            Assert.Equal(Enumerable.Reverse(lanes), Lanes(survey, out _));

            survey = Square();
            survey.LaneSeparation = 1;
            Assert.Equal(new double[] { 50, 250, 350, 150 }, Lanes(survey, out _).Where((p, i) => i % 2 == 0).Select(p => p.X));
        }

        /// <summary>
        /// With trigger distance and spacing at 100 m, four lanes of five shots give 20 footprints
        /// and four trigger commands with p1 100. The lidar preset with terrain following and
        /// calibration shapes gives no footprints, eight waypoints plus ten other items, and frame
        /// 10 on every item.
        /// </summary>
        [Fact]
        public void FootprintsCalibrationAndTerrainFrame()
        {
            var survey = Square();
            survey.Camera.CameraPresetName = "Sony a6000 16mm";
            survey.UpdateCameraSettings();
            survey.CalculateFootPrints = true;
            survey.TrigDist = survey.Spacing = 100;
            survey.Update();
            Assert.Equal(4 * 5, survey.Footprints.Count);
            Assert.Equal(4, survey.Grid.Count(w => w.id == 206 && w.p1 == 100));

            survey.Camera.CameraPresetName = "Lidar 70 deg";
            survey.DoTerrainFollowing = true;
            survey.EnableCalibrationShapes = true;
            survey.Update();
            Assert.Empty(survey.Footprints);
            Assert.Equal(8 + 10, survey.Grid.Count);
            Assert.All(survey.Grid, w => Assert.Equal(10, w.frame));
        }
    }
}
