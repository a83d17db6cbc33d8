/*
 * Compass directions as bit flags; each diagonal ORs its neighbours, e.g. northeast 10 = 8|2.
 */
namespace torsaFen.Forms.CustomControls
{
    internal enum OnScreenJoystickCompassPoints
    {
        north = 8,
        northeast = 10,
        east = 2,
        southeast = 18,
        south = 16,
        southwest = 20,
        west = 4,
        northwest = 12,
    }
}
