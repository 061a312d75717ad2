/*
 * Finds the interface languages installed next to the executable and switches the one in use.
 * GetInstalledCultures scans the startup folder once and caches each culture whose subfolder holds
 * this assembly's satellite resource DLL. ChangeCulture sets the static Resources.Culture and then
 * refreshes the application's ObjectDataProvider, so bound texts read the new language.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Solvimex.Display.SplitScreen.Properties;
using App = System.Windows.Application;

namespace Solvimex.Display.SplitScreen.Cultures
{
	public class CultureResources
	{
		private static bool bFoundInstalledCultures = false;
		private static List<CultureInfo> pSupportedCultures = new List<CultureInfo>();

		public static List<CultureInfo> SupportedCultures { get { return pSupportedCultures; } }

		public CultureResources()
		{
			GetInstalledCultures();
		}

		public static void GetInstalledCultures()
		{
			if (bFoundInstalledCultures == false)
			{
				var getciCurrentLang = new CultureInfo("");
                foreach (string dir in Directory.GetDirectories(System.Windows.Forms.Application.StartupPath))
				{
					try
					{
						DirectoryInfo di = new DirectoryInfo(dir);
						// Folder names that are not culture names throw an ArgumentException,
						// which is caught below, so those folders are skipped.
						getciCurrentLang = CultureInfo.GetCultureInfo(di.Name);
                        if (di.GetFiles(Path.GetFileNameWithoutExtension (Assembly.GetExecutingAssembly().Location) + ".resources.dll").Length > 0)
						{
							pSupportedCultures.Add(getciCurrentLang);
						}
					}
					catch (System.ArgumentException)
					{
					}
				}
				// This is set once the scan ends, so later calls and constructions neither rescan
				// nor add duplicates.
				bFoundInstalledCultures = true;
			}
		}

		public Resources GetResourceInstance()
		{
            return new Resources();
		}

		public Resources GetResourceInstance(CultureInfo culture)
		{
            if (culture != null)
            {
                // Resources.Culture is static, so this switches the language for every user of
                // Resources.
                Resources.Culture = culture;
            }
            return new Resources();
		}

        private static ObjectDataProvider m_provider;

        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if( m_provider == null)
                {
                    string name = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
                    m_provider = (ObjectDataProvider)App.Current.FindResource(name + ".Resources");
                }
                return m_provider;
            }
        }
        
        /// <summary>
        /// The culture must be set before Refresh, so that the object the provider re-creates reads
        /// the new language.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            //update our Resources class to specified culture
            Resources.Culture = culture;
            //tell the ObjectDataProvider to refresh itself, and thus update all bindings!                
            ResourceProvider.Refresh();
		}
	}
}
