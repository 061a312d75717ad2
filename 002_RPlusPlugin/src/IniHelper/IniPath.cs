/*
 * Mutable file, section and entry names that are passed down through Save calls; containers fill
 * them and entries read them.
 */
namespace RPlusPlugin.IniHelper
{
    public class IniPath
    {
        /// <summary>ファイル名</summary>
        public string IniFileName { get; set; }

        /// <summary>セクション名</summary>
        public string IniSectionName { get; set; }

        /// <summary>エントリー名</summary>
        public string IniEntryName { get; set; }
    }
}
