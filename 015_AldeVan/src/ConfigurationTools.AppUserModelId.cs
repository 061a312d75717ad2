/*
 * Sets the AppUserModelID "Solvimex.Display.Utility" on the all-users Start Menu shortcut. It
 * passes the shortcut path to DisplayTools.ChangeAppUseerModelID and logs each step. It returns 0
 * on success, or 1 if the shortcut is missing or the call throws.
 */
using System;
using System.IO;
using System.Reflection;
using Solvimex.Display.Tools;
using Solvimex.Utility.Misc;

namespace AldeVan
{
    public partial class ConfigurationTools
    {
        public static int RegisterAppUserMode()
        {
            string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            String folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string appPath = Path.Combine(folder, @"Microsoft\Windows\Start Menu\Programs\SOLVIMEX\Utilities\Display Utility.lnk");
            LogHelper.Write("Try to set {0} as {1}", appPath, "Solvimex.Display.Utility");
            if (!File.Exists(appPath))
            {
                LogHelper.Write("Cannot Found {0}", appPath);
                return 1;
            }
            try
            {
                DisplayTools.ChangeAppUseerModelID(appPath, "Solvimex.Display.Utility");
            }
            catch (Exception exc)
            {
                // Any exception is logged by its message only and gives the same 1 as a missing
                // shortcut.
                LogHelper.Write(exc.Message);
                return 1;
            }
            LogHelper.Write("Success register appusermodelId");
            return 0;
        }
    }
}
