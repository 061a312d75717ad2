/*
 * Switches the page's interface language. ChangeCulture sets the shared Resources.Culture, then
 * refreshes the ObjectDataProvider that CultureResourceDictionary.xaml puts into the host's
 * resources under "<assembly name>.Resources", so that text bound through it reloads.
 */
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Solvimex.Display.Configuration.Properties;

namespace Solvimex.Display.Configuration.Cultures
{
    public class CultureResources
    {
        private static ObjectDataProvider m_provider;

        /// <summary>
        /// Called by the ObjectDataProvider of CultureResourceDictionary.xaml.
        /// </summary>
        public Resources GetResourceInstance()
        {
            return new Resources();
        }

        /// <summary>
        /// Looked up once in the application's resources, where the host merged the dictionary.
        /// </summary>
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if (m_provider == null)
                {
                    string asmInfo = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
                    m_provider = (ObjectDataProvider)Application.Current.FindResource(asmInfo + ".Resources");
                }
                return m_provider;
            }
        }

        public static void ChangeCulture(CultureInfo culture)
        {
            Resources.Culture = culture;
            ResourceProvider.Refresh();
        }
    }
}
