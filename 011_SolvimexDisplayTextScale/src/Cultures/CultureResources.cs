/*
 * Finds the interface languages that are installed and switches the one in use.
 * GetInstalledCultures scans each subfolder of the startup directory, keeps those whose name is a
 * culture name and that hold this assembly's satellite resource file, and stores them in a static
 * list. A static flag makes the scan run once per process, whatever calls it. ChangeCulture sets
 * the shared Resources.Culture, then refreshes the provider found in application resources so that
 * bound text reloads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;
using System.Resources;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Solvimex.Display.TextScale.Cultures;
public class CultureResources
{
    #region Fields

    private static ObjectDataProvider m_provider;

    //Im Konstruktor der Klasse werden nur dann installierten Systemsprachen
    //erkannt, wenn sie das Flag BFoundInstalledCultures auch noch nicht gesetzt ist.
    private static bool bFoundInstalledCultures = false;
    /// <summary>
    /// Shared by all instances and never cleared, so each culture is added once.
    /// </summary>
    private static List<CultureInfo> pSupportedCultures = new List<CultureInfo>();
    #endregion // Fields

    #region Public Accessors

    public static List<CultureInfo> SupportedCultures => pSupportedCultures;

    #endregion // Public Accessors

    public CultureResources()
    {
        GetInstalledCultures();
    }
    //Gets all Cultures that we find in startup path directory
    //as Language Subdirectories.
    //There, in every directory, is a .Net Assembly with the resources for
    //this language directory.
    public static void GetInstalledCultures()
    {
        if (!bFoundInstalledCultures)
        {
            CultureInfo inf = new CultureInfo("");
            foreach (string subdir in Directory.GetDirectories(System.Windows.Forms.Application.StartupPath))
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(subdir);
                    // A folder whose name is not a culture, for example a tool folder, throws an
                    // ArgumentException here and is skipped by the catch below.
                    inf = CultureInfo.GetCultureInfo(di.Name);

                    // For an assembly file named X.exe, the folder must contain X.resources.dll.
                    if (di.GetFiles(Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + ".resources.dll").Length > 0)
                        SupportedCultures.Add(inf);
                }
                catch (ArgumentException)
                {
                    //all other directories are ignored
                }
            }

            // Set even when nothing was found, so an empty list stays empty on later calls.
            bFoundInstalledCultures = true;
        }
    }

    public Solvimex.Display.TextScale.Properties.Resources GetResourceInstance()
    {
        return new Solvimex.Display.TextScale.Properties.Resources();
    }

    public Solvimex.Display.TextScale.Properties.Resources GetResourceInstance(CultureInfo culture)
    {
        // A null culture keeps whatever culture was set before.
        if (culture != null)
            Solvimex.Display.TextScale.Properties.Resources.Culture = culture;
        return new Solvimex.Display.TextScale.Properties.Resources();
    }


    public static ObjectDataProvider ResourceProvider
    {
        get
        {
            if (m_provider == null)
            {
                string asmInfo = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
                // Looked up once, on first use, under the key "<assembly name>.Resources", and
                // then cached.
                m_provider = (ObjectDataProvider)Application.Current.FindResource(asmInfo + ".Resources");
            }
            return m_provider;
        }
    }

    public static void ChangeCulture(CultureInfo culture)
    {
        Solvimex.Display.TextScale.Properties.Resources.Culture = culture;
        ResourceProvider.Refresh();
    }

}
