namespace RPlusPlugin.Settings
{
    /// <summary>
    ///  ファイルのパスの基準を定義する列挙型です。
    /// </summary>
    public enum FilePathBase
    {
        /// <summary>
        /// 設定ファイルフォルダーを基準とすることを示します。
        /// </summary>
        ConfigrationFolder,

        /// <summary>
        /// アプリケーションのフォルダーを基準とすることを示します。
        /// </summary>
        ApplicationFolder,

        /// <summary>
        /// プラグインのアセンブリ（DLLファイルが存在するパス）を基準とすることを示します。
        /// </summary>
        AssemblyFolder,

        /// <summary>
        /// 絶対パスであることを示します。
        /// </summary>
        Absolution
    }
}
