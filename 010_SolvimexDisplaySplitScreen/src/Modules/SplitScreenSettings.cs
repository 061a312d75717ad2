/*
 * The window message by which the split screen program (the task switcher, which AldeVan's
 * QuitTaskSwitcher stops with code 3 on the same message) tells the settings page that the user
 * switched the profile (lParam = profile index) or that the profile file changed.
 */
using Solvimex.Utility.Misc;

namespace Solvimex.Display.SplitScreen.Modules
{
    /// <summary>
    /// 画面分割プログラムとのウィンドウメッセージ
    /// </summary>
    public static class SplitScreenSettings
    {
        /// <summary>登録ウィンドウメッセージ</summary>
        public static readonly uint TSUMsg = NativeMethods.RegisterWindowMessage("BraleNia_Message");

        /// <summary>wParam: プロファイル切り替え (lParam = プロファイル番号)</summary>
        public const uint TSUMsg_ProfileChange = 1;

        /// <summary>wParam: プロファイルの再読み込み</summary>
        public const uint TSUMsg_SubReloadProfile = 2;
    }
}
