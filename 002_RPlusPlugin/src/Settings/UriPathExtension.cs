/*
 * Resolves a path from a base folder and Relative by the same rules as PathExtension, but returns
 * a Uri instead of a string.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using RPlusPluginCommon;
using System.Xaml;

namespace RPlusPlugin.Settings
{
    public class UriPathExtension : MarkupExtension
    {
        public FilePathBase Base
        {
            get;
            set;
        }

        public String Assembly
        {
            get;
            set;
        }

        public String Relative
        {
            get;
            set;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string basePath = string.Empty;
            switch (Base)
            {
                case FilePathBase.ConfigrationFolder:
                    basePath = Path.GetDirectoryName(ConfigHelper.GetConfigFilePath());
                    break;
                case FilePathBase.ApplicationFolder:
                    basePath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                    break;
                case FilePathBase.AssemblyFolder:
                    basePath = Path.GetDirectoryName(System.Reflection.Assembly.Load(Assembly).Location);
                    break;
                case FilePathBase.Absolution:
                    // Relative must be absolute here, because new Uri(string) throws
                    // UriFormatException for a relative string.
                    return new Uri(Relative);
                default:
                    break;
            }

            // With an Invalid base Relative is used alone, so it must then be rooted or this
            // constructor throws; a combined rooted path becomes a file URI.
            return new Uri(Path.Combine(basePath, Relative));
        }
    }
}
