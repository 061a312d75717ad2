using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Solvimex.Display.Color.Properties;
using WinForms = global::System.Windows.Forms;

namespace Solvimex.Display.Color.Cultures
{
    /// <summary>
    /// StringResources provides wrapper functionality
    /// to support various cultures and strings 
    /// defined in a specific Resources class.
    /// Finds the installed cultures from 'WinForms.Application.StartupPath'.
    /// For additional cultured strings, it uses the 
    /// defined resource classes by the name defined by 'strResourceName'.
    /// </summary>
    public class CultureResources
    {
        private static Boolean bFoundInstalledCultures = false;

        private static ObjectDataProvider m_provider;

        private static List<CultureInfo> pSupportedCultures = new List<CultureInfo>();
        public static List<CultureInfo> SupportedCultures => pSupportedCultures;

        /// <summary>
        /// Initializes instance and gets the installed cultures.
        /// </summary>
        public CultureResources()
        {
            GetInstalledCultures();
        }

        /// <summary>
        /// Fills the list of supported cultures by looking for satellite resource assemblies with the proper name
        /// </summary>
        public static void GetInstalledCultures()
        {
            if (!bFoundInstalledCultures)
            {
                CultureInfo theCultureInfo = new CultureInfo("");

                // Find the satellite resource assemblies                
                foreach (String strDirectoryName in Directory.GetDirectories(WinForms.Application.StartupPath))
                {
                    try
                    {
                        DirectoryInfo di = new DirectoryInfo(strDirectoryName);
                        theCultureInfo = CultureInfo.GetCultureInfo(di.Name);

                        // Only count it if there is at least one satellite resource assembly
                        if (di.GetFiles(Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location) + ".resources.dll").Length > 0)
                        {
                            pSupportedCultures.Add(theCultureInfo);
                        }
                    }
                    catch (ArgumentException)
                    {
                        // We are only interested in directories with a valid culture name, so ignore others.
                    }
                }

                bFoundInstalledCultures = true;
            }
        }

        /// <summary>
        /// Returns a wrapper instance of Resources according to the culture installed
        /// - not valid for dynamic binding.
        /// </summary>
        /// <returns></returns>
        public Resources GetResourceInstance()
        {
            return new Resources();
        }

        /// <summary>
        /// Returns a wrapper instance of Resources according to the specified culture
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Resources GetResourceInstance(CultureInfo culture)
        {
            if (culture != null)
            {
                Resources.Culture = culture;                
            }

            return new Resources();
        }

        /// <summary>
        /// Use static data so all resources throughout the application have the same instance.
        /// </summary>
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if (m_provider == null)
                {
                    String strResourceName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
                    m_provider = (ObjectDataProvider)Application.Current.FindResource(strResourceName + ".Resources");
                }

                return m_provider;
            }
        }

        /// <summary>
        /// Call this function, to switch the culture at runtime.
        /// </summary>
        /// <param name="culture">Culture to use.</param>
        public static void ChangeCulture(CultureInfo culture)
        {
            Resources.Culture = culture;

            // Causes the bound resource object to refresh and return a new and updated object.
            // does not require binding to UIElements to refresh them.
            ResourceProvider.Refresh();
        }
    }
}
