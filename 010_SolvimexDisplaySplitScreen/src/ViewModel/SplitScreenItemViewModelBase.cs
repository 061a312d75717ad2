/*
 * What the two Split screen pages share: the culture dictionary, no host-stored data (the
 * profiles have their own XML file), no Default button, and the split screen help window. A page
 * commits nothing unless it overrides DoCommit/canDoCommit.
 */
using System.Globalization;
using Solvimex.Display.SplitScreen.View;
using Solvimex.Utility.Configuration;

namespace Solvimex.Display.SplitScreen.ViewModel
{
    /// <summary>
    /// 画面分割ページ共通のViewModel
    /// </summary>
    public abstract class SplitScreenItemViewModelBase : ItemViewModelBase
    {
        private readonly string _resourceuri = "pack://application:,,,/Solvimex.Display.SplitScreen;component/CultureResourceDictionary.xaml";

        public bool IsShowDefaultButton { get { return false; } }

        public override string GetResourceUri()
        {
            return _resourceuri;
        }

        public override void ChangeCulture(CultureInfo ci)
        {
            Cultures.CultureResources.ChangeCulture(ci);
        }

        public override ConfigData GetConfigData()
        {
            // 設定は専用のXMLファイルに保存する
            return null;
        }

        protected override void DoCommit()
        {
        }

        protected override bool canDoCommit()
        {
            return false;
        }

        protected override void DoCancel()
        {
        }

        protected override bool canDoCancel()
        {
            return true;
        }

        protected override void DoDefault()
        {
        }

        protected override bool canDoDefault()
        {
            return false;
        }

        protected override void DoHelp()
        {
            HelpWindow.GetInstance().ShowToForgound();
        }

        protected override bool canDoHelp()
        {
            return true;
        }
    }
}
