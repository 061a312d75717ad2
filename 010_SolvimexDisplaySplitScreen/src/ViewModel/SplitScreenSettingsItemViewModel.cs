/*
 * The Split screen settings page. It keeps the configuration as saved in the XML file and an edited
 * deep copy (Config) that the views bind to; Commit saves the copy, Cancel goes back to the saved
 * one, and Commit is offered while the two differ (SplitScreenConfig equality). The window
 * messages of the split screen program select a profile by index or reload the file. A Custom
 * profile's areas are edited on screen with FormSplitControl, which writes them into the profile.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Solvimex.Display.SplitScreen.DataType;
using Solvimex.Display.SplitScreen.Forms;
using Solvimex.Display.SplitScreen.View;
using Solvimex.Display.Tools;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.SplitScreen.ViewModel
{
    /// <summary>
    /// SplitScreenSettingsItemViewModelのViewModel実体を返す
    /// </summary>
    public class SplitScreenSettingsItemViewModelInstance : IItemViewModelInstance
    {
        public IItemViewModel Instance
        {
            get { return SplitScreenSettingsItemViewModel.Instance; }
        }
    }

    /// <summary>
    /// 画面分割設定のViewModel
    /// </summary>
    public class SplitScreenSettingsItemViewModel : SplitScreenItemViewModelBase
    {
        private bool _isinit = false;
        /// <summary>
        /// Created once at type initialisation; Instance and the wrapper class both return it, so
        /// every page host shares the same Config.
        /// </summary>
        private static readonly SplitScreenSettingsItemViewModel _instance = new SplitScreenSettingsItemViewModel();

        /// <summary>ファイルに保存されている設定</summary>
        private SplitScreenConfig _saved = new SplitScreenConfig();

        /// <summary>
        /// Commands are built on first read and cached, so bindings get the same object every time.
        /// </summary>
        private DelegateCommand _updateSplitScreenConf;
        private ICommand _updateIndexSplitScreenConf;
        private DelegateCommand _addProfileCommand;
        private DelegateCommand _editProfileCommand;

        public static SplitScreenSettingsItemViewModel Instance { get { return _instance; } }

        /// <summary>
        /// 設定ファイル (例: %APPDATA%\Solvimex\DisplayUtility\SplitScreen\SplitScreenConfig.xml)
        /// </summary>
        public static string ConfigFileName
        {
            get { return Path.Combine(ProfileClass.ProfileFolderName, "SplitScreen", "SplitScreenConfig.xml"); }
        }

        /// <summary>編集中の設定</summary>
        public SplitScreenConfig Config { get; private set; }

        /// <summary>保存されている設定から変更されているか</summary>
        public bool IsModified { get { return Config != _saved; } }

        /// <summary>選択中プロファイルのテンプレート</summary>
        public SplitScreenType SelectedKind
        {
            // With no profile selected, reports Custom, and the setter drops the value but still
            // notifies, so a bound control falls back to Custom.
            get { return Config.SelectedItem != null ? Config.SelectedItem.SplitKind : SplitScreenType.Custom; }
            set
            {
                if (Config.SelectedItem != null) Config.SelectedItem.SplitKind = value;
                OnPropertyChanged("SelectedKind", "SelectedProfile");
            }
        }

        /// <summary>選択中のプロファイル</summary>
        public ProfileItemType SelectedProfile
        {
            get { return Config.SelectedItem; }
            set
            {
                // IndexOf returns -1 for an object not in ProfileItems, such as an entry from
                // Templates, so SelectedNumber becomes -1.
                Config.SelectedNumber = Config.ProfileItems.IndexOf(value);
                OnPropertyChanged("SelectedProfile", "SelectedKind");
            }
        }

        /// <summary>選べるテンプレート（種類ごとの見本）</summary>
        public IEnumerable<ProfileItemType> Templates
        {
            // New ProfileItemType objects on every read, one per SplitScreenType value with only
            // SplitKind set; they never belong to ProfileItems.
            get { return System.Enum.GetValues(typeof(SplitScreenType)).Cast<SplitScreenType>().Select(k => new ProfileItemType { SplitKind = k }); }
        }

        private SplitScreenSettingsItemViewModel()
        {
            Name = "SplitScreen";
            NameSpace = "Solvimex.Display";
            IsSupprotedBySystem = true;
            // Until ReloadProfile reads the file, _saved is a freshly constructed
            // SplitScreenConfig and Config a deep copy of it.
            Config = _saved.DeepCopy();
        }

        #region コマンド

        /// <summary>設定ファイルを読み直す（編集中の変更がない場合）</summary>
        public DelegateCommand UpdateSplitScreenConf
        {
            // Disabled while Config differs from _saved, so a reload cannot throw away pending
            // edits.
            get { return _updateSplitScreenConf ?? (_updateSplitScreenConf = new DelegateCommand(ReloadProfile, () => !IsModified)); }
        }

        /// <summary>プロファイルを番号で選択する（画面分割プログラムでの切り替え）</summary>
        public ICommand UpdateIndexSplitScreenConf
        {
            // Accepts 0 to ProfileCount - 1; with three profiles, 3 or -1 leaves the command
            // disabled.
            get { return _updateIndexSplitScreenConf ?? (_updateIndexSplitScreenConf = new DelegateCommand<int>(DoUpdateIndex, i => 0 <= i && i < Config.ProfileCount)); }
        }

        public DelegateCommand AddProfileCommand
        {
            get { return _addProfileCommand ?? (_addProfileCommand = new DelegateCommand(DoAddProfile, () => true)); }
        }

        /// <summary>Customプロファイルの分割エリアを画面上で編集する</summary>
        public DelegateCommand EditProfileCommand
        {
            // Only a selected profile marked Editable can be opened in FormSplitControl.
            get { return _editProfileCommand ?? (_editProfileCommand = new DelegateCommand(() => EditProfile(Config.SelectedItem), () => Config.SelectedItem != null && Config.SelectedItem.Editable)); }
        }

        #endregion

        /// <summary>設定ファイルを読み込み、編集中の設定をそれに戻す</summary>
        public void ReloadProfile()
        {
            // When the loader yields null, a new SplitScreenConfig stands in, so _saved is never
            // null.
            _saved = SplitScreenConfig.LoadFromXMLFile(ConfigFileName) ?? new SplitScreenConfig();
            // Config becomes a new object, so the Config notification is needed for views still
            // bound to the old one.
            Config = _saved.DeepCopy();
            OnPropertyChanged("Config", "SelectedProfile", "SelectedKind");
        }

        private void DoUpdateIndex(int index)
        {
            // 画面分割プログラムで切り替わったものなので、保存済みの設定も同じ番号にする
            Config.SelectedNumber = index;
            // Setting both copies keeps a switch made in the split screen program from showing up
            // as an unsaved change.
            _saved.SelectedNumber = index;
            OnPropertyChanged("SelectedProfile", "SelectedKind");
        }

        private void DoAddProfile()
        {
            // ProfileCount is read before the Add, so with two profiles the new name ends in 3.
            Config.ProfileItems.Add(new ProfileItemType { ProfileName = Properties.Resources.IDS_PROFILE_NAME + " " + (Config.ProfileCount + 1) });
            // Going through SelectedProfile sets SelectedNumber and raises the change
            // notifications.
            SelectedProfile = Config.ProfileItems.Last();
        }

        /// <summary>
        /// 分割エリア編集画面を開く。OKで閉じるとprofileのMonitorsが書き換わり、それ以外では元に戻る。
        /// モニタ情報のないプロファイルは、現在の各ディスプレイ全体を１エリアとして始める。
        /// </summary>
        public DialogResult EditProfile(ProfileItemType profile)
        {
            // The array reference as it was, possibly null, restored below when the dialog is not
            // confirmed.
            var before = profile.Monitors;
            if (profile.Monitors == null || profile.Monitors.Length == 0)
            {
                var monitors = new List<ProfileItemType.MonitorType>();
                // Displays sharing a SourceID are counted once, using the first entry of each
                // group.
                foreach (var disp in DisplayTools.GetCurrentDisplays().GroupBy(d => d.SourceID).Select(g => g.First()))
                {
                    var mi = new ProfileItemType.MonitorType();
                    // Each seeded monitor is one area the size of its source mode: 1920x1080 gives
                    // HSize {1920} and VSize {{1080}}, one column holding one row.
                    mi.Resolution = new System.Windows.Size(disp.SourceMode.Width, disp.SourceMode.Height);
                    mi.HSize = new uint[] { disp.SourceMode.Width };
                    mi.VSize = new uint[][] { new uint[] { disp.SourceMode.Height } };
                    monitors.Add(mi);
                }
                profile.Monitors = monitors.ToArray();
            }
            using (var form = new FormSplitControl(profile))
            {
                DialogResult result = form.ShowDialog();
                if (result != DialogResult.OK)
                {
                    // Any result but OK, such as Cancel or closing the form, brings back the
                    // previous value, including a null or empty one that was seeded above.
                    profile.Monitors = before;
                }
                return result;
            }
        }

        #region ItemViewModelBase 実装

        public override void InitializeComponent()
        {
            if (!_isinit)
            {
                _isinit = true;
                Caption = Properties.Resources.Plugin_Caption;
                ContentObject = new SplitScreenSettingsViewControl();
            }
        }

        protected override void DoCommit()
        {
            // Creates the SplitScreen folder on the first save; an existing folder is left alone.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFileName));
            Config.SaveToXMLFile(ConfigFileName);
            // A copy rather than Config itself, so later edits to Config still make the two
            // differ.
            _saved = Config.DeepCopy();
        }

        protected override bool canDoCommit()
        {
            return IsModified;
        }

        protected override void DoCancel()
        {
            // A fresh copy replaces Config, so the edits are dropped and bound views need the
            // notifications that follow.
            Config = _saved.DeepCopy();
            OnPropertyChanged("Config", "SelectedProfile", "SelectedKind");
        }

        #endregion
    }
}
