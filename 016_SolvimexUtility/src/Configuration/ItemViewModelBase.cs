/*
 * Base of the settings pages. The four host commands are created on first read and call the
 * page's DoX/canDoX pair; the page fills in its names, caption, view and stages.
 */
using System.Globalization;
using Solvimex.Utility.Misc;

namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定項目 ViewModel の基底クラス
    /// </summary>
    public abstract class ItemViewModelBase : ViewModelBase, IItemViewModel
    {
        private DelegateCommand _commitCommand;
        private DelegateCommand _defaultCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _helpCommand;

        #region プロパティ

        public int ID { get; set; }

        public string Name { get; protected set; }

        public string NameSpace { get; protected set; }

        /// <summary>
        /// 一覧に表示する名前
        /// </summary>
        public string Caption { get; protected set; }

        /// <summary>
        /// このシステムで動作するかどうか
        /// </summary>
        public bool IsSupprotedBySystem { get; protected set; }

        public object ContentObject { get; protected set; }

        public ApplyStage CommitedStage { get; protected set; }

        public ApplyStage RequireStage { get; protected set; }

        #endregion

        #region コマンド

        public DelegateCommand CommitCommand
        {
            get { return _commitCommand ?? (_commitCommand = new DelegateCommand(DoCommit, canDoCommit)); }
        }

        public DelegateCommand DefaultCommand
        {
            get { return _defaultCommand ?? (_defaultCommand = new DelegateCommand(DoDefault, canDoDefault)); }
        }

        public DelegateCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(DoCancel, canDoCancel)); }
        }

        public DelegateCommand HelpCommand
        {
            get { return _helpCommand ?? (_helpCommand = new DelegateCommand(DoHelp, canDoHelp)); }
        }

        #endregion

        #region 派生クラスで実装

        public abstract ConfigData GetConfigData();

        public abstract string GetResourceUri();

        public abstract void ChangeCulture(CultureInfo ci);

        public abstract void InitializeComponent();

        protected abstract void DoCommit();

        protected abstract bool canDoCommit();

        protected abstract void DoDefault();

        protected abstract bool canDoDefault();

        protected abstract void DoCancel();

        protected abstract bool canDoCancel();

        protected abstract void DoHelp();

        protected abstract bool canDoHelp();

        #endregion
    }
}
