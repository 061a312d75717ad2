/*
 * The Color page as the host sees it. The host creates GammaCorrectionItemViewModelInstance and takes
 * the shared GammaCorrectionItemViewModel from it. The page's switch turns the factory-tuned colour
 * profile on or off through GammaCorrectionModel; the host's commit, default and cancel buttons commit,
 * reset to the recommended curves and revert. GammaViewModel is the per-display, per-channel editor
 * shown below the switch.
 */
using System.Globalization;
using Solvimex.Display.Color.Cultures;
using Solvimex.Display.Color.Model;
using Solvimex.Display.Color.Properties;
using Solvimex.Display.Color.View;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Color.ViewModel
{
    /// <summary>
    /// GammaCorrectionItemViewModel の実体を返す (ホストが生成する)
    /// </summary>
    public class GammaCorrectionItemViewModelInstance : IItemViewModelInstance
    {
        public IItemViewModel Instance
        {
            get { return GammaCorrectionItemViewModel.Instance; }
        }
    }

    /// <summary>
    /// 色設定ページの ViewModel
    /// </summary>
    public class GammaCorrectionItemViewModel : ItemViewModelBase
    {
        private readonly string _resourceuri = "pack://application:,,,/Solvimex.Display.Color;component/CultureResourceDictionary.xaml";
        private static readonly GammaCorrectionItemViewModel _instance = new GammaCorrectionItemViewModel();
        private readonly GammaCorrectionModel _model;
        private GammaViewModel _gammaViewModel;
        private bool _isinit = false;

        public static GammaCorrectionItemViewModel Instance
        {
            get { return _instance; }
        }

        private GammaCorrectionItemViewModel()
        {
            _model = GammaCorrectionModel.Instance;
            base.Name = "Color";
            base.NameSpace = "Solvimex.Display";
            base.IsSupprotedBySystem = _model.IsSupportedSystem;
            base.RequireStage = ApplyStage.Volatile;
        }

        /// <summary>
        /// 工場出荷時の色プロファイルを使うかどうか
        /// </summary>
        public bool IsEnabled
        {
            get { return _model.IsEnabled; }
            set
            {
                _model.IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// ディスプレイごと、チャンネルごとのガンマ調整 (初めて読んだときにデバイスを列挙する)
        /// </summary>
        public GammaViewModel GammaViewModel
        {
            get { return _gammaViewModel ?? (_gammaViewModel = new GammaViewModel()); }
        }

        public override string GetResourceUri()
        {
            return _resourceuri;
        }

        public override void ChangeCulture(CultureInfo ci)
        {
            CultureResources.ChangeCulture(ci);
        }

        public override void InitializeComponent()
        {
            if (!_isinit)
            {
                base.Caption = Resources.Plugin_Caption;
                base.ContentObject = new GammaCorrectionViewControl();
                _isinit = true;
            }
        }

        public override ConfigData GetConfigData()
        {
            return _model.GetConfigData();
        }

        protected override void DoCommit()
        {
            _model.DoCommit();
            base.CommitedStage = ApplyStage.Volatile;
        }

        protected override bool canDoCommit()
        {
            return _model.IsModified;
        }

        protected override void DoDefault()
        {
            _model.ResetToDefault();
            OnPropertyChanged("IsEnabled");
        }

        protected override bool canDoDefault()
        {
            return _model.IsSupportedSystem;
        }

        protected override void DoCancel()
        {
            _model.RevertSettings();
            OnPropertyChanged("IsEnabled");
        }

        protected override bool canDoCancel()
        {
            return true;
        }

        protected override void DoHelp()
        {
            string helpfilepath;
            if (HTMLHelpManager.IsExistHelpFile(Resources.Culture ?? CultureInfo.CurrentUICulture, this.Name, out helpfilepath))
            {
                HTMLHelpManager.LaunchHelpFile(helpfilepath);
            }
        }

        protected override bool canDoHelp()
        {
            return true;
        }
    }
}
