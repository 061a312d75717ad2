using System.Globalization;
using RPlusPlugin.Settings;
using Solvimex.Utility.Configuration;

namespace RPlusPlugin.RPlusUI
{
    /// <summary>
    /// ホストが RPlusPluginWapper を通して取得する入口 (static Instance をリフレクションで呼ぶ)
    /// </summary>
    public class RPlusPluginViewModelInstance
    {
        public static IItemViewModel Instance
        {
            get { return RPlusPluginViewModel.Instance; }
        }
    }

    /// <summary>
    /// Resolution+ プラグインの設定項目。名前・キャプション・言語リソースは Configuration.xml から取り、
    /// ホストのコマンドはページを表示する ContainerRootControl に渡す。
    /// </summary>
    public class RPlusPluginViewModel : ItemViewModelBase
    {
        private static readonly RPlusPluginViewModel _instance = new RPlusPluginViewModel();

        public static RPlusPluginViewModel Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 現在の言語 (ヘルプのフォルダー名)
        /// </summary>
        public string CurrentLanguage { get; private set; }

        /// <summary>
        /// ページを表示するコンテナー (InitializeComponent で作る表示)
        /// </summary>
        private ContainerRootControl Container
        {
            get { return ContentObject as ContainerRootControl; }
        }

        private RPlusPluginViewModel()
        {
            CurrentLanguage = CultureInfo.CurrentUICulture.Name;
            IsSupprotedBySystem = true;
        }

        public override ConfigData GetConfigData()
        {
            // 状態は RPlusPluginSetting が保存する
            return null;
        }

        public override string GetResourceUri()
        {
            return Configration.Instance.ResourceURI;
        }

        public override void ChangeCulture(CultureInfo ci)
        {
            CurrentLanguage = ci.Name;
        }

        public override void InitializeComponent()
        {
            if (ContentObject == null)
            {
                Configration config = Configration.Instance;
                Name = config.Name;
                NameSpace = config.NameSpace;
                Caption = config.Caption;
                ContentObject = new ContainerRootControl();
            }
        }

        protected override void DoCommit()
        {
            Container.DoCommit();
        }

        protected override bool canDoCommit()
        {
            return Container != null && Container.canDoCommit();
        }

        protected override void DoDefault()
        {
            Container.DoDefault();
        }

        protected override bool canDoDefault()
        {
            return Container != null && Container.canDoDefault();
        }

        protected override void DoCancel()
        {
        }

        protected override bool canDoCancel()
        {
            return Container != null && Container.canDoCancel();
        }

        protected override void DoHelp()
        {
            Container.DoHelp();
        }

        protected override bool canDoHelp()
        {
            return Container != null && Container.canDoHelp();
        }
    }
}
