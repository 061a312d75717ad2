/*
 * Exposes the display-configuration plugin to its host through a single shared view model backed
 * by the ConfigurationModel singleton. A commit applies the model, shows a confirmation dialog and
 * then keeps or reverts the display settings depending on the answer. Commit is enabled only when
 * the model is ready, can commit and has changes. Default and Help stay disabled.
 */
using System.ComponentModel;
using Solvimex.Utility.Configuration;
using System.Globalization;
using Solvimex.Display.Configuration.Cultures;
using System.Windows.Threading;
namespace Solvimex.Display.Configuration.ViewModel
{
    /// <summary>
    /// Lets the host obtain the shared view model through the interface instead of constructing
    /// one.
    /// </summary>
    public class ConfigurationViewModelInstance : IItemViewModelInstance
    {

        public IItemViewModel Instance
        {
            get { return ConfigurationViewModel.Instance; }
        }
    }
    public class ConfigurationViewModel : ItemViewModelBase
    {

        #region Private Member


        private readonly string _resourceuri = "pack://application:,,,/Solvimex.Display.Configuration;component/CultureResourceDictionary.xaml";
        private bool _isinit = false;

        #endregion

        #region Public Properties

        /// <summary>
        /// Created during type initialization, so the private constructor runs once and the model
        /// subscription is made once.
        /// </summary>
        private static readonly ConfigurationViewModel _instance = new ConfigurationViewModel();

        public static ConfigurationViewModel Instance
        {
            get { return _instance; }
        }
        private Solvimex.Display.Configuration.Model.ConfigurationModel _model = null;

        public bool IsShowDefaultButton
        {
            get
            {
                return false;
            }
        }
        #endregion
        #region  Constructor's
        /// <summary>
        /// IsSupprotedBySystem is read once here from the model and not refreshed later.
        /// </summary>
        private ConfigurationViewModel()
        {
            _model = Solvimex.Display.Configuration.Model.ConfigurationModel.Instance;
            base.Name = "Configuration";
            base.NameSpace = "Solvimex.Display";
            base.IsSupprotedBySystem = _model.IsWorkOnThisSystem;
            _model.PropertyChanged += _model_PropertyChanged;            
        }
        #endregion

        #region Public methods

        public override void ChangeCulture(CultureInfo ci)
        {
            Cultures.CultureResources.ChangeCulture(ci);
        }

        public override string GetResourceUri()
        {
            return _resourceuri;
        }

        /// <summary>
        /// The guard builds the caption and view only once, so later calls return without replacing
        /// the existing view.
        /// </summary>
        public override void InitializeComponent()
        {
            // 初期化処理
            if (!_isinit)
            {
                base.Caption = Properties.Resources.Plugin_Caption;
                base.ContentObject = new Solvimex.Display.Configuration.View.ConfigurationView();
                _isinit = true;
            }
        }

        #endregion

        #region Public functions

        public override ConfigData GetConfigData()
        {
            // ここのデータは必要ありませんのでnullで返答しています
            return null;
        }

        #endregion

        #region protected methods

        protected override void DoCancel()
        {
        }

        protected override bool canDoCancel()
        {
            return true;
        }

        /// <summary>
        /// Returns early if the model is not ready. Otherwise it commits, then keeps the new
        /// settings only when the dialog returns true; closing or cancelling (false or null) undoes
        /// them.
        /// </summary>
        protected override void DoCommit()
        {
            if (!_model.IsReady) return;

            // Stores the model's commit result on the base class.
            base.RequireStage = _model.Commit();


            MessageBoxWindow mw = new MessageBoxWindow(15);

            var ret = mw.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                _model.CommitCurrentDisplaySettings();
            }
            else
            {
                _model.UndoDisplaySettings();
            }
        }

        /// <summary>
        /// Commit stays disabled until the model is ready, the settings can be committed and they
        /// differ from the current ones.
        /// </summary>
        protected override bool canDoCommit()
        {
            if (!_model.IsReady) return false;
            return (_model.CanCommitDisplaySettings() && _model.IsModifiedDisplaySettings());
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
        }

        protected override bool canDoHelp()
        {
            return false;
        }

        #endregion

        private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

    }
}
