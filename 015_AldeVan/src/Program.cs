using System;

namespace AldeVan
{
    class Program
    {
        /// <summary>
        /// 引数で指定されたコマンドを実行し、その戻り値を終了コードにする
        /// </summary>
        static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : null)
            {
                case "RegisterAppUserMode": return ConfigurationTools.RegisterAppUserMode();
                case "QuitTDUSrv": return ConfigurationTools.QuitTDUSrv();
                case "QuitTaskSwitcher": return ConfigurationTools.QuitTaskSwitcher();
                case "QuitTDU": return ConfigurationTools.QuitTDU();
            }
            Console.Error.WriteLine("usage: AldeVan RegisterAppUserMode|QuitTDUSrv|QuitTaskSwitcher|QuitTDU");
            return 2;
        }
    }
}
