/*
 * The folders the modules keep their settings in, each ending with a directory separator:
 * the machine-wide data (shipped system settings) under the common application data folder, the
 * user's own settings under the roaming application data folder and a copy that every user may
 * read under the public documents folder. ProfileFolderUriWithEnv is the user folder with its root
 * written as an environment variable and '/' separators, for the file:// URIs that
 * ConfigData.ExpandSourceUri expands again.
 */
using System;
using System.IO;

namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// プロファイルフォルダ
    /// </summary>
    public static class ProfileClass
    {
        private static readonly string SubFolderName = Path.Combine("Solvimex", "DisplayUtility");

        /// <summary>
        /// 全ユーザー共通のデータフォルダ (例: C:\ProgramData\Solvimex\DisplayUtility\)
        /// </summary>
        public static string CommonProgramDataFolderName
        {
            get { return folder(Environment.SpecialFolder.CommonApplicationData); }
        }

        /// <summary>
        /// ユーザーのプロファイルフォルダ (例: C:\Users\name\AppData\Roaming\Solvimex\DisplayUtility\)
        /// </summary>
        public static string ProfileFolderName
        {
            get { return folder(Environment.SpecialFolder.ApplicationData); }
        }

        /// <summary>
        /// 全ユーザーが読めるフォルダ (例: C:\Users\Public\Documents\Solvimex\DisplayUtility\)
        /// </summary>
        public static string PublicProfileFolderName
        {
            get { return folder(Environment.SpecialFolder.CommonDocuments); }
        }

        /// <summary>
        /// ユーザーのプロファイルフォルダを環境変数で表したもの (例: %APPDATA%/Solvimex/DisplayUtility/)
        /// </summary>
        public static string ProfileFolderUriWithEnv
        {
            get
            {
                string path = ProfileFolderName;
                foreach (string name in new string[] { "APPDATA", "HOME" })
                {
                    string value = Environment.GetEnvironmentVariable(name);
                    if (!string.IsNullOrEmpty(value) && path.StartsWith(value, StringComparison.OrdinalIgnoreCase))
                    {
                        path = "%" + name + "%" + path.Substring(value.Length);
                        break;
                    }
                }
                return path.Replace('\\', '/');
            }
        }

        private static string folder(Environment.SpecialFolder root)
        {
            return Path.Combine(Environment.GetFolderPath(root), SubFolderName) + Path.DirectorySeparatorChar;
        }
    }
}
