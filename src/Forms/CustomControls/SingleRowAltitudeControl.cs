using System;
using System.Windows.Forms;
using Localization;

namespace torsaFen.Forms.CustomControls
{
    public static class SingleRowAltitudeControl
    {
        /// <summary>
        /// The altitude rows shared by the positional editors; the last control is the altitude
        /// SingleRowTextBox, in metres in the item's frame. onChanged runs when it is edited.
        /// </summary>
        public static Control[] GenerateControls(int[] WaypointIDs, Utilities.Locationwp wp, Action onChanged, ref LanguageProvider L)
        {
            var altitudeRow = new SingleRowTextBox(
                wp.frame == (byte)MavLinkNet.MavFrame.GlobalRelativeAlt ? L.GetResourceValue("Altitude Relative (m):") : L.GetResourceValue("Altitude Absolute (m):"),
                wp.alt, -1000, 10000, 10);
            altitudeRow.OnValueChanged += (s, e) => onChanged();
            return new Control[] { altitudeRow };
        }
    }
}
