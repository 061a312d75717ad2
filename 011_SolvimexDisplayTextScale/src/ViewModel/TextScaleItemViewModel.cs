/*
 * Exposes the text scale tuner to a hosting shell as one shared view model, which the shell
 * reaches through a small instance provider class. Construction only sets the item's name. The
 * shared model is attached in InitializeComponent, so that method must run before anything that
 * reads _model, including InitalizeAsync and the readiness, default and commit members. Once the
 * model is attached, its readiness notification decides whether the detail view is shown. The
 * shell's default and commit actions go to the model, and its help action goes to the help
 * manager.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Solvimex.Display.TextScale.Cultures;
using Solvimex.Display.TextScale.Model;
using Solvimex.Display.TextScale.Properties;
using Solvimex.Display.TextScale.View;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.TextScale.ViewModel
{
    /// <summary>
    /// TextScaleItemViewModelInstanceクラスのViewModel実体を返すメソッドを実装
    /// </summary>
    public class TextScaleItemViewModelInstance : IItemViewModelInstance
    {
        /// <summary>
        /// ViewModel実体を返す。
        /// </summary>
        public IItemViewModel Instance
        {
            // Always returns the same static instance, so every host lookup shares one view model
            // and its state.
            get { return TextScaleItemViewModel.Instance; }
        }
    }

    /// <summary>
    /// テキスト表示スケールのチューナー用ViewModel実装クラス
    /// </summary>
    public class TextScaleItemViewModel : ItemViewModelBase
    {
        /// <summary>
        /// 多国語リソースの場所
        /// </summary>
        private readonly string _resourceuri = @"pack://application:,,,/Solvimex.Display.TextScale;component/CultureResourceDictionary.xaml";

        /// <summary>
        /// 初期化が完了しているかどうか
        /// </summary>
        private bool _isinit;

        // Singleton インスタンス
        private static readonly TextScaleItemViewModel _instance = new TextScaleItemViewModel();

        /// <summary>
        /// カスタムビューかどうか
        /// </summary>
        private bool _iscustomview;

        private TextScaleModel _model;

        /// <summary>
        /// カスタムビューかどうか
        /// </summary>
        public bool IsCustomView
        {
            get
            {
                return _iscustomview;
            }
            set
            {
                // SwitchButtonText is derived from this flag, so both names are raised to keep the
                // button caption in step.
                _iscustomview = value;
                OnPropertyChanged("IsCustomView");
                OnPropertyChanged("SwitchButtonText");
            }
        }

        public string SwitchButtonText
        {
            get
            {
                // Shows the detail label while in the simple view and the simple label while in
                // the custom view.
                return IsCustomView == false ? Resources.Button_Detail : Resources.Button_Easy;
            }
        }

        /// <summary>
        /// モデルが動作可能な状態か
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _model.IsReady;
            }
        }

        public bool IsSupportPerMonitorDPI
        {
            get
            {
                return _model.IsSupportPerMonitorDPI;
            }
        }

        /// <summary>
        /// 接続しているすべてのディスプレイに反映するかどうか
        /// </summary>
        public bool IsScaleAllDisplay
        {
            get
            {
                return _model.IsScaleAllDisplay;
            }
            // This writes straight to the model and raises no change notification here; DoDefault
            // raises it after a reset.
            set
            {
                _model.IsScaleAllDisplay = value;
            }
        }

        private bool _isscalealldisplay = true;

        /// <summary>
        /// プライベートコンストラクタ
        /// </summary>
        private TextScaleItemViewModel()
        {
            Name = "TextScale";
            NameSpace = "Solvimex.Display";
        }

        /// <summary>
        /// モデルの初期化を行う
        /// </summary>
        /// <returns></returns>
        public async Task InitalizeAsync(IProgress<Int32> progress)
        {
            // Returns at once when the model is already ready, so repeated calls do not run the
            // initialization again.
            if (_model.IsReady)
            {
                return;
            }
            await _model.InitalizeAsync(progress);
        }

        #region ItemViewModelBase virtual実装
        /// <summary>
        /// 言語リソースのリソースUriを返す
        /// </summary>
        /// <returns></returns>
        public override string GetResourceUri()
        {
            return _resourceuri;
        }
        /// <summary>
        /// 言語リソースの変更を行うためのメソッド
        /// </summary>
        /// <param name="ci"></param>
        public override void ChangeCulture(CultureInfo ci)
        {
            CultureResources.ChangeCulture(ci);
        }
        #endregion

        /// <summary>
        /// ViewModelのInitializeComponent
        /// </summary>
        public override void InitializeComponent()
        {
            if (_isinit == false)
            {
                Caption = Properties.Resources.Applicatoin_Name;
                IsSupprotedBySystem = true;
                ContentObject = new TextScaleAllView();
                _model = TextScaleModel.GetInstance();
                _model.PropertyChanged += new PropertyChangedEventHandler(_model_PropertyChanged);
                _isinit = true;
                OnPropertyChanged("IsSupportPerMonitorDPI");
            }
        }

        /// <summary>
        /// When the model reports that it is ready, the view opens in custom mode exactly when the
        /// restored selection is the custom kind.
        /// </summary>
        void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsReady")
            {
                IsCustomView = (_model.SelectedKind == TextSizeType.Custom);

                OnPropertyChanged("IsReady");
            }
        }
        #region プロパティ

        public static TextScaleItemViewModel Instance { get { return _instance; } }
        #endregion
        #region コマンド

        #endregion
        #region IItemProxyContentViewModel実装

        #endregion

        #region ItemViewModelBase override実装
        protected override void DoDefault()
        {
            _model.ResetToDefault();
            // Only on per-monitor systems is IsScaleAllDisplay raised again, so a value changed by
            // the reset reaches the view despite the setter raising nothing.
            if(_model.IsSupportPerMonitorDPI)
                OnPropertyChanged("IsScaleAllDisplay");
        }

        protected override void DoCommit()
        {
            // The model's commit result is kept as CommitedStage. The selection is then synced as
            // the new baseline, and RequireStage is copied only after that sync.
            CommitedStage = _model.CommitSettings();
            _model.SyncOldToSelected();
            this.RequireStage = _model.RequireStage;
        }

        protected override bool canDoCommit()
        {
            // Commit is offered only while the model reports a modification.
            return _model.IsModified;
        }

        protected override bool canDoDefault()
        {
            return true;
        }

        protected override void DoCancel()
        {
        }

        protected override bool canDoCancel()
        {
            return true;
        }

        public override ConfigData GetConfigData()
        {
            return _model.GetConfigData();
        }

        protected override void DoHelp()
        {
            string helpfilepath;
            // Looks for a help file in the resource culture, falling back to the current UI
            // culture when none is set; when no file exists, nothing happens.
            if (HTMLHelpManager.IsExistHelpFile(Resources.Culture ?? CultureInfo.CurrentUICulture, this.Name, out helpfilepath))
            {
                HTMLHelpManager.LaunchHelpFile(helpfilepath);
            }
        }

        protected override bool canDoHelp()
        {
            return true;

        }
        #endregion
    }
}
