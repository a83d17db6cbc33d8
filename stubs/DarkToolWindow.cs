// Stand-in for the DarkUI library (not served by any registry here): a dockable tool window is
// a plain UserControl with a caption.
using System.Windows.Forms;

namespace DarkUI.Docking
{
    public class DarkToolWindow : UserControl
    {
        public DarkToolWindow()
        {
            Dock = DockStyle.Fill;
        }
    }
}
