using torsaFen.Forms.Docking;
using GMap.NET;
using System;
using Utilities;
using static TorsaFenLib.DProtocolHelpers;
using static torsaFen.Forms.Docking.DockMap;

namespace torsaFen.MissionStorage
{
    /// <summary>
    /// Provides methods to generate various types of mission plans programmatically.
    /// </summary>
    public class MissionWizard
    {
        private DockMap _dockMap;
        private Mission _mission;

        /// <summary>
        /// Initializes a new instance of the <see cref="MissionWizard"/> class.
        /// </summary>
        /// <param name="dockMap">The map docking interface for mission planning.</param>
        /// <param name="mission">The mission object to be populated.</param>
        public MissionWizard(DockMap dockMap, Mission mission)
        {
            // Constructor for setting up the mission wizard with the given dock map and mission
            _dockMap = dockMap;
            _mission = mission;
        }

        /// <summary>
        /// Generates a loiter mission template around the home location.
        /// </summary>
        /// <param name="homeLocation">The home location.</param>
        /// <param name="takeoffLandBearing_deg">The bearing for takeoff and return landing.</param>
        /// <param name="loiter_altitude_m">The loiter altitude in meters.</param>
        /// <param name="clockwiseTurn">True if the aircraft will circle clockwise, false otherwise.</param>
        public void DoMissionWizardLoiterTemplate1(PointLatLng homeLocation, double takeoffLandBearing_deg, double loiter_altitude_m, bool clockwiseTurn)
        {
            double fly_in_distance = 150;
            double fly_in_seg_length, climb;
            byte number_of_fly_in_segments = 4;

            // Determine the glidepath and the climb rate, both limited to 10%
            double glide_factor = Math.Min(((loiter_altitude_m - 35) / (Math.PI * fly_in_distance + 250 + 200)), 0.1);
            // Climb ratio over the 700 m of climbing legs (200 + 150 + 350), capped at 10%; below
            // 35 m loiter altitude it turns negative.
            double fly_in_factor = Math.Min(((loiter_altitude_m - 35) / 700), 0.1);

            // direction of turns
            double sign = clockwiseTurn ? 1 : -1;

            var mavHome = new PointLatLngAlt(homeLocation.Lat, homeLocation.Lng, 0);
            var heading = takeoffLandBearing_deg;

            // Takeoff point 150 m out on the takeoff bearing at 35 m, the height the glide and
            // climb factors are measured from.
            var takeoff = mavHome.newpos(heading, 150, 35);
            _dockMap.AddWPToMap(takeoff.Lat, takeoff.Lng, (int)takeoff.Alt, GdPlannerTools.TAKEOFF, null, null, null, null);            

            // set course for downwind leg
            heading += 0 * sign;
            fly_in_seg_length = 200; // fly twice the normal straight fly in leg length. up high 200m though is 30s
            climb = fly_in_seg_length * fly_in_factor; // climb on the downwind leg.
            PointLatLngAlt do_downwind_leg = takeoff.newpos(heading, fly_in_seg_length, climb);
            _dockMap.AddWPToMap(do_downwind_leg.Lat, do_downwind_leg.Lng, (int)do_downwind_leg.Alt, GdPlannerTools.WAYPOINT, null, null, null, null);

            // set course for downwind turn onto upwind leg
            heading += 90 * sign;
            fly_in_seg_length = fly_in_distance;
            climb = fly_in_seg_length * fly_in_factor; // climb on the downwind leg.
            do_downwind_leg = do_downwind_leg.newpos(heading, fly_in_seg_length, climb);
            _dockMap.AddWPToMap(do_downwind_leg.Lat, do_downwind_leg.Lng, (int)do_downwind_leg.Alt, GdPlannerTools.WAYPOINT, null, null, null, null);

            // set course for upwind leg
            heading += 90 * sign;
            fly_in_seg_length = 350;
            climb = fly_in_seg_length * fly_in_factor; // climb on the upwind leg.
            PointLatLngAlt do_upwind_leg = do_downwind_leg.newpos(heading, fly_in_seg_length, climb);
            // The loiter altitude is set directly rather than taken from the climbed position, so
            // the climb ratio only shapes the legs before it.
            _dockMap.AddWPToMap(do_upwind_leg.Lat, do_upwind_leg.Lng, (int)loiter_altitude_m, GdPlannerTools.LOITER, 300d, null, 150d, null); // reached loiter waypoint loiter here 300 seconds

            // turn off the loiter point
            heading -= 90 * sign;
            fly_in_seg_length = 20;
            climb = 0;
            do_downwind_leg = do_upwind_leg.newpos(heading, fly_in_seg_length, climb);
            _dockMap.AddWPToMap(do_downwind_leg.Lat, do_downwind_leg.Lng, (int)do_downwind_leg.Alt, GdPlannerTools.WAYPOINT, null, null, null, null);
            // The turn-off point is inserted into the mission as well as added to the map, and its
            // command is changed so landing starts here.
            int id = _mission.InsertWaypointBefore(do_downwind_leg);
            _mission.ModifyCommand(id, (ushort)MAV_CMD.MAV_CMD_DO_LAND_START); // mark the start of the landing sequence

            // set course for current wp - 200 meters
            heading += 0 * sign;
            fly_in_seg_length = 200;
            // Descent on this leg follows the glide ratio, so 200 m at 0.049 loses about 10 m.
            climb = -fly_in_seg_length * glide_factor;
            PointLatLngAlt mavcurrentwp = do_downwind_leg.newpos(heading, fly_in_seg_length, climb);
            _dockMap.AddWPToMap(mavcurrentwp.Lat, mavcurrentwp.Lng, (int)mavcurrentwp.Alt, GdPlannerTools.WAYPOINT, null, null, null, null);

            // set course for home
            _dockMap.AddWPToMap(mavHome.Lat, mavHome.Lng, 0, GdPlannerTools.LAND, null, null, null, null);

            // set course for the approach - past home on the reciprocal heading
            var land_heading = -180 + takeoffLandBearing_deg;
            fly_in_seg_length = 210;
            climb = 35;

            PointLatLngAlt approach_point = mavHome.newpos(land_heading, fly_in_seg_length, climb);
            // Each point is inserted before the landing item, so later insertions are flown before
            // earlier ones.
            _mission.InsertWaypointBefore(approach_point);

            land_heading -= 0 * sign;
            fly_in_seg_length = 50;
            climb = 1;
            // Positive climb here is height gained moving away from home, which the aircraft loses
            // when it flies this leg inbound.
            approach_point = approach_point.newpos(land_heading, fly_in_seg_length, climb);
            _mission.InsertWaypointBefore(approach_point);

            // set course for the approach turn
            fly_in_seg_length = (fly_in_distance * Math.PI) / number_of_fly_in_segments;
            climb = fly_in_seg_length * glide_factor;
            for (int i = 0; i < number_of_fly_in_segments; i++)
            {
                // The first step turns a quarter of a segment angle (22.5°) and the rest 45°,
                // keeping each chord tangent to the half circle; 57.2957… converts radians to
                // degrees.
                if (i == 0)
                    land_heading -= ((Math.PI / 2 / number_of_fly_in_segments) * 57.29577951308232) * sign;
                else
                    land_heading -= ((Math.PI / number_of_fly_in_segments) * 57.29577951308232) * sign;

                approach_point = approach_point.newpos(land_heading, fly_in_seg_length, climb);
                _mission.InsertWaypointBefore(approach_point);
            }
        }
    }
}
