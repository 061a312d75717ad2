/*
 * Builds the full path of Configuration.xml in the directory of the assembly that holds this code,
 * and caches it for later calls.
 */
using System;
using System.IO;
using System.Reflection;

namespace RPlusPluginCommon
{
    public static class ConfigHelper
    {
        private static String _ConfigFilePath = null;
        private static readonly String BasePath = "Configuration.xml";

        public static String GetConfigFilePath()
        {
            if (_ConfigFilePath == null)
            {
                // GetExecutingAssembly returns the assembly that contains ConfigHelper, not the
                // calling plugin or host, so the file is looked for beside this library.
                Assembly assembly = Assembly.GetExecutingAssembly();
                FileInfo assem = new FileInfo(assembly.Location);
                DirectoryInfo dir = assem.Directory;
                _ConfigFilePath = Path.Combine(dir.FullName, BasePath);
            }
            return _ConfigFilePath;
        }
    }
}
