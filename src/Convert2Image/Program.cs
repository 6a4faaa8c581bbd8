/*
 * Loads the settings, asks the updater whether a release newer than this assembly's version
 * exists, offers that release, and then saves the settings to the registry.
 */
using System;
using System.Reflection;
using TelbeRen;

namespace Convert2Image
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            CSettings.LoadSettings();

            String strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            CUpdater upUpdater = new CUpdater("Convert2Image", strVersion);

            // IsUpToDate is asked only after SendAndGet succeeds, so a failed request skips the
            // update step entirely.
            if (upUpdater.SendAndGet("Version=" + strVersion) && !upUpdater.IsUpToDate())
            {
                if (upUpdater.IsDownload())
                {
                    upUpdater.StartDownload();
                }
                else
                {
                    upUpdater.OutputVersionChange();
                }
            }

            CSettings.SaveAtRegistry();
        }
    }
}
