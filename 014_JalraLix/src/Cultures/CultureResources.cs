/*
 * Finds which cultures have satellite resource assemblies beside the executable and switches the
 * culture used by the generated string resources. The scan runs once and fills a shared static
 * list. ChangeCulture sets the resources culture and then refreshes an ObjectDataProvider declared
 * in the application resources, so bound UI text re-reads its strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

using JalraLix.Properties;
using System.Windows;
using System.IO;
using Solvimex.Utility.Misc;

namespace JalraLix.Cultures
{
    public class CultureResources
    {
        /// <summary>
        /// Guards the scan so repeated calls, including each constructor call, do not add the same
        /// cultures twice.
        /// </summary>
        private static bool bFoundInstalledCultures = false;
        private static List<CultureInfo> pSupportedCultures = new List<CultureInfo>();
        public static List<CultureInfo> SupportedCultures
        {
            get
            {
                return CultureResources.pSupportedCultures;
            }
        }

        public CultureResources()
        {
            //  the Icollection (list) of supported languages
            GetInstalledCultures();
        }

        public static void GetInstalledCultures()
        {
            if (CultureResources.bFoundInstalledCultures == false)
            {
                LogHelper.Write("Get Installed cultures:");
                CultureInfo TheCulture = new CultureInfo("");

                //-- look in all subdirectories - each directory is
                //-- named for the culture it supports
                foreach (string dir in System.IO.Directory.GetDirectories(System.Windows.Forms.Application.StartupPath))
                {
                    try
                    {
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(dir);
                        // A directory name that is not a culture throws CultureNotFoundException,
                        // which is an ArgumentException and is skipped below.
                        TheCulture = CultureInfo.GetCultureInfo(di.Name);

                        //--- look for the satellite assembly that holds
                        //--- the localised strings as resources
                        if (di.GetFiles(System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location) + ".resources.dll").Length > 0)
                        {
                            CultureResources.pSupportedCultures.Add(TheCulture);
                            LogHelper.Write(" Found Culture: {0} [{1}]", TheCulture.DisplayName, TheCulture.Name);
                        }

                    }
                    catch (ArgumentException)
                    {
                        //-- the directory is not named for a culture - ignore it
                    }
                }

                CultureResources.bFoundInstalledCultures = true;
            }
        }

        public Properties.Resources GetResourceInstance()
        {
            return new Properties.Resources();
        }

        public Properties.Resources GetResourceInstance(System.Globalization.CultureInfo culture)
        {
            if (culture != null)
            {
                // Culture is static, so it changes every Resources instance, not only the returned
                // one; null keeps the current culture.
                Properties.Resources.Culture = culture;
            }
            return new Properties.Resources();
        }
    


        static ObjectDataProvider m_provider;
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // this requires an x:Key in your App.xaml where the ObjectDataProvider is instanced
                if (m_provider == null && App.Current != null)
                    m_provider = (ObjectDataProvider)App.Current.FindResource("ResourcesInstance");
                return m_provider;
            }
        }

        public static void ChangeCulture( CultureInfo culture )
        {
            // The culture must be set before Refresh so the provider's re-query yields strings in
            // the new culture.
            Properties.Resources.Culture = culture;
            

            ResourceProvider.Refresh();
        }

    }
}
