/*
 * Plugin contract: a docking tool window, name, menu path, license flag, and start, close and run
 * hooks.
 */
using DarkUI.Docking;

namespace FenvaRa
{
    public interface IPlugin
    {
        DarkToolWindow pluginUI { get; set; }
        bool isWidget { get; }

        string Name { get; }
        string MenuPath { get; }
        string gcsVersion { get; }
        bool isLicenseValidated { get; set; }

        void RunOnStart();
        void RunOnClose();
        void Run();
    }
}
