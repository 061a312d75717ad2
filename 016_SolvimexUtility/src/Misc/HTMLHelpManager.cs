/*
 * Finds and opens the HTML help (index.hta) that is installed per item and language under
 * <install folder>\help\<item>\<culture>\. The culture is tried first by its own name, then by
 * each parent (ja-JP, then ja). The file is opened through the shell, which runs an .hta with its
 * registered host.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Solvimex.Utility.Misc
{
    /// <summary>
    /// ヘルプファイルの管理
    /// </summary>
    public static class HTMLHelpManager
    {
        private const string HelpFolderName = "help";
        private const string HelpFileName = "index.hta";

        /// <summary>
        /// 指定した項目・言語のヘルプファイルが存在するかどうか
        /// </summary>
        /// <param name="culture">言語</param>
        /// <param name="itemName">項目名 (例: TextScale)</param>
        /// <param name="helpFilePath">見つかったヘルプファイルのパス (見つからない場合は null)</param>
        public static bool IsExistHelpFile(CultureInfo culture, string itemName, out string helpFilePath)
        {
            string basedir = Path.Combine(Path.GetDirectoryName(typeof(HTMLHelpManager).Assembly.Location), HelpFolderName, itemName);
            for (var ci = culture; ci != null && !string.IsNullOrEmpty(ci.Name); ci = ci.Parent)
            {
                string path = Path.Combine(basedir, ci.Name, HelpFileName);
                if (File.Exists(path))
                {
                    helpFilePath = path;
                    return true;
                }
            }
            helpFilePath = null;
            return false;
        }

        /// <summary>
        /// ヘルプファイルを開く
        /// </summary>
        public static void LaunchHelpFile(string path)
        {
            if (!File.Exists(path))
            {
                LogHelper.Write("Help file not found: {0}", path);
                return;
            }
            using (Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }))
            {
            }
        }
    }
}
