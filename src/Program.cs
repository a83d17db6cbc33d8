/*
 * Starts the desktop application by enabling visual styles and running the main window until it
 * closes.
 */
using System;
using System.Windows.Forms;
using torsaFen.Forms;

namespace torsaFen
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainView());
        }
    }
}
