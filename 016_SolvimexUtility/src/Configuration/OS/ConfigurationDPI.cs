/*
 * The system's text scaling settings of the current user, as Windows keeps them under
 * HKCU\Control Panel\Desktop: LogPixels (the DPI that applies from the next logon) and
 * Win8DpiScaling (1 = one scaling level for all displays). Per-monitor scaling exists from
 * Windows 8.1 (NT 6.3) on; the version is read from the registry because Environment.OSVersion
 * reports 6.2 to applications not manifested for 8.1.
 */
using System;
using Microsoft.Win32;

namespace Solvimex.Utility.Configuration.OS
{
    /// <summary>
    /// DPI 設定
    /// </summary>
    public static class ConfigurationDPI
    {
        private const string DesktopKeyName = @"Control Panel\Desktop";
        private const string LogPixelsValueName = "LogPixels";
        private const string Win8DpiScalingValueName = "Win8DpiScaling";

        /// <summary>
        /// ディスプレイ毎の DPI (Windows 8.1 以降) に対応しているかどうか
        /// </summary>
        public static bool IsSupportPerMonitorDPI()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false))
            {
                Version version;
                return key != null
                    && Version.TryParse(key.GetValue("CurrentVersion") as string, out version)
                    && version >= new Version(6, 3);
            }
        }

        /// <summary>
        /// 「すべてのディスプレイで同じ拡大率を使用する」が有効かどうか
        /// </summary>
        public static bool GetEnableWin8DpiScaling()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(DesktopKeyName, false))
            {
                return key != null && (key.GetValue(Win8DpiScalingValueName) as int?) == 1;
            }
        }

        /// <summary>
        /// 「すべてのディスプレイで同じ拡大率を使用する」を設定する (サインアウト後に反映)
        /// </summary>
        public static void EnableWin8DpiScaling(bool enable)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(DesktopKeyName))
            {
                key.SetValue(Win8DpiScalingValueName, enable ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// 設定されている DPI (設定がない場合は null)
        /// </summary>
        public static int? GetDPIorNull()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(DesktopKeyName, false))
            {
                return key == null ? null : key.GetValue(LogPixelsValueName) as int?;
            }
        }

        /// <summary>
        /// DPI を設定する (サインアウト後に反映)
        /// </summary>
        public static void SetDPI(int dpi)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(DesktopKeyName))
            {
                key.SetValue(LogPixelsValueName, dpi, RegistryValueKind.DWord);
            }
        }
    }
}
