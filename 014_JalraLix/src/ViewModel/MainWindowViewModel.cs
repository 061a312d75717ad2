/*
 * Serves as the single view model behind the settings window. It gathers setting-page view models
 * from the item manager into a main list and an "other" list, and runs OK, Apply, Default, Cancel
 * and Help against the selected page. It is built on first access to Instance and reads the
 * culture and launch target that App.OnStartup left in Application.Properties, so it must not be
 * touched before those are stored. Committing writes the page's config into the shared
 * configuration model and may prompt for logoff, and on application exit each page's cancel runs
 * once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Solvimex.Utility.Misc;
using JalraLix.Base;
using JalraLix.Properties;
using JalraLix.Model;
using System.Reflection;
using Solvimex.Utility.Configuration;

namespace JalraLix.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        private DelegateCommand _okCommand = null;
        private DelegateCommand _defaultCommand = null;
        private DelegateCommand _applyCommand = null;
        private DelegateCommand _cancelCommand = null;
        private DelegateCommand _helpCommand = null;
        /// <summary>
        /// Created by the static constructor, so the instance exists before Instance first returns
        /// it.
        /// </summary>
        private static readonly MainWindowViewModel _instance;
        private IItemViewModel _selectedvalueInMain = null;
        private IItemViewModel _selectedvalueInOther = null;
        private bool _isshowothersettings = false;
        private bool _isopendothersettings = false;
        /// <summary>
        /// Set once the per-page cancels have run, so Cancel and the Exit event do not both run
        /// them.
        /// </summary>
        private bool _isexited = false;
        private DelegateCommand _opendisppropCommand = null;
        private DspConfModel _model;
        private ItemManagerModel _itemmanagermodel;

        /// <summary>
        /// 下部コンテンツ
        /// </summary>
        public object ContentObject
        {
            get
            {
                // Reading this property updates IsShowDefaultButton as a side effect; the
                // selection setters raise ContentObject changes, so the view re-reads it and the
                // flag follows each selection.
                if (SelectedValue != null)
                {
                    Type type = SelectedValue.GetType();
                    // Looked up by reflection on the runtime type; a missing property or a
                    // non-bool value shows the button.
                    PropertyInfo info = type.GetProperty("IsShowDefaultButton");
                    if (info != null)
                    {
                        bool? stat = info.GetValue(SelectedValue) as bool?;
                        if (stat != null)
                        {
                            IsShowDefaultButton = stat.Value;
                        }
                        else 
                        {
                            IsShowDefaultButton = true;
                        }
                    }
                    else
                    {
                        IsShowDefaultButton = true;
                    }
                    // Raised here because IsShowDefaultButton is an auto-property with no
                    // notification of its own.
                    OnPropertyChanged("IsShowDefaultButton");

                    return SelectedValue.ContentObject;
                }
                return null;
            }
        }

        /// <summary>
        /// Defaultボタンの表示フラグ
        /// </summary>
        public bool IsShowDefaultButton
        {
            get;
            set;
        }

        /// <summary>
        /// アイテムリスト(メイン) のプロパティ
        /// </summary>
        public ObservableCollection<IItemViewModel> MainViewModelItems
        {
            get;
            set;
        }

        /// <summary>
        /// アイテム(オプション) のプロパティ
        /// </summary>
        public ObservableCollection<IItemViewModel> OtherViewModelItems
        {
            get;
            set;
        }

        /// <summary>
        /// リスト上で選択された項目
        /// </summary>
        public IItemViewModel SelectedValue
        {
            get 
            {
                // Main is checked first, though the setters keep at most one of the two non-null.
                if (SelectedValueInMain != null)
                {
                    return SelectedValueInMain;
                }
                if (SelectedValueInOther != null)
                {
                    return SelectedValueInOther;
                }

                return null;
            }
        }
        public IItemViewModel SelectedValueInMain
        {
            get
            {
                return _selectedvalueInMain;
            }

            set
            {
                // The other backing field is cleared directly without running its setter, so
                // setting null here leaves no selection and leaves IsOpendOtherSettings untouched.
                if (_selectedvalueInMain != value)
                {
                    _selectedvalueInMain = value;
                    _selectedvalueInOther = null;
                    OnPropertyChanged("SelectedValueInMain", "SelectedValueInOther", "ContentObject");
                }
            }
        }
        public IItemViewModel SelectedValueInOther
        {
            get
            {
                return _selectedvalueInOther;
            }

            set
            {
                if (_selectedvalueInOther != value)
                {
                    _selectedvalueInOther = value;
                    _selectedvalueInMain = null;
                    // Opens the other-settings section so the selected page is visible, e.g. when
                    // a launch target selects an item there.
                    IsOpendOtherSettings = true;
                    OnPropertyChanged("SelectedValueInMain", "SelectedValueInOther", "ContentObject");
                }
            }
        }

        /// <summary>
        /// その他切り替えの表示フラグ
        /// </summary>
        public bool IsShowOtherSettings
        {
            get
            {
                return _isshowothersettings;
            }

            set
            {
                if (_isshowothersettings != value)
                {
                    _isshowothersettings = value;
                    OnPropertyChanged("IsShowOtherSettings");
                }
            }
        }

        /// <summary>
        /// その他切り替えが開いているかのフラグ
        /// </summary>
        public bool IsOpendOtherSettings
        {
            get
            {
                return _isopendothersettings;
            }

            set
            {
                if (_isopendothersettings != value)
                {
                    _isopendothersettings = value;
                    OnPropertyChanged("IsOpendOtherSettings");
                }
            }
        }

        private ApplyStage DoCommit()
        {
            ApplyStage requireStage = ApplyStage.None;
            
            // Only the selected page commits; other pages are not touched here.
            if (SelectedValue != null && SelectedValue.CommitCommand.CanExecute())
            {
                SelectedValue.CommitCommand.Execute();
                // The config key is "NameSpace.Name", e.g. NameSpace "Display" and Name "Scale"
                // give "Display.Scale", the same form SelectItem matches.
                string nameSpace = string.Format("{0}.{1}", SelectedValue.NameSpace, SelectedValue.Name);
                _model.UpdateSetting(nameSpace, SelectedValue.GetConfigData(), SelectedValue.CommitedStage);
                _model.CommitSettings();
                
                // The page's required stage goes to ShowMessageAndDoRequireStage; None is returned
                // when nothing was committed.
                requireStage = SelectedValue.RequireStage;
            }

            return requireStage;
        }


        #region OK

        /// <summary>
        /// OKボタンの押下処理
        /// </summary>
        public DelegateCommand OKCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new DelegateCommand(DoOK, canOK);
                }
                return _okCommand;
            }
        }

        private bool canOK()
        {
            return true;
        }

        private void DoOK()
        {
            bool exit;
            ShowMessageAndDoRequireStage(DoCommit(), out exit);
            // Shutdown runs whether or not logoff was chosen, and the Exit handler then runs every
            // page's cancel after this commit.
            App.Current.Shutdown();
        }

        #endregion


        #region Default
        /// <summary>
        /// Defaultボタンの押下処理
        /// </summary>
        public DelegateCommand DefaultCommand
        {
            get
            {
                if (_defaultCommand == null)
                {
                    _defaultCommand = new DelegateCommand(DoDefault, canDefault);
                }
                return _defaultCommand;
            }
        }

        private bool canDefault()
        {
            // Disabled with no selection, which keeps DoDefault from running without one.
            return SelectedValue != null && SelectedValue.DefaultCommand.CanExecute();
        }

        private void DoDefault()
        {
            if (SelectedValue.DefaultCommand.CanExecute())
            {
                SelectedValue.DefaultCommand.Execute();
            }
        }
        #endregion

        #region Apply
        /// <summary>
        /// Applyボタンの押下処理.
        /// </summary>
        public DelegateCommand ApplyCommand
        {
            get
            {
                if (_applyCommand == null)
                {
                    _applyCommand = new DelegateCommand(DoApply, canApply);
                }
                return _applyCommand;
            }
        }

        private bool canApply()
        {
            return SelectedValue != null && SelectedValue.CommitCommand.CanExecute();
        }

        private void DoApply()
        {
            bool exit;
            ShowMessageAndDoRequireStage(DoCommit(), out exit);
            // Apply keeps the window open unless the user chose to log off now.
            if (exit)
            {
                App.Current.Shutdown();
            }
            else
            {
                // Raised so bindings re-read the command and re-evaluate canApply after the
                // commit.
                OnPropertyChanged("ApplyCommand");
            }
        }

        #endregion

        #region  Cancel

        /// <summary>
        /// Cancelボタンの押下処理.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(DoCancel, canCancel);
                }
                return _cancelCommand;
            }
        }

        private bool canCancel()
        {
            // Cancel is enabled only when every page in both lists allows its own cancel.
            foreach (IItemViewModel item in MainViewModelItems)
            {
                if (!item.CancelCommand.CanExecute())
                {
                    return false;
                }
            }
            foreach (IItemViewModel item in OtherViewModelItems)
            {
                if (!item.CancelCommand.CanExecute())
                {
                    return false;
                }
            }
            return true;
        }

        private void DoCancel()
        {
            if (!_isexited)
            {
                ExitCommand();
            }
            // Set before Shutdown so the Exit handler, which fires during shutdown, skips a second
            // ExitCommand.
            _isexited = true;
            App.Current.Shutdown();
        }
        #endregion


        #region Help
        /// <summary>
        /// Helpボタンの押下処理.
        /// </summary>
        public DelegateCommand HelpCommand
        {
            get
            {
                if (_helpCommand == null)
                {
                    _helpCommand = new DelegateCommand(DoHelp, canDoHelp);
                }
                return _helpCommand;
            }
        }

        private bool canDoHelp()
        {
            return SelectedValue != null && SelectedValue.HelpCommand.CanExecute();
        }

        private void DoHelp()
        {
            SelectedValue.HelpCommand.Execute();
        }


        #endregion



        /// <summary>
        /// Runs the cancel of each page in both lists that allows it; a null list is skipped.
        /// </summary>
        public void ExitCommand()
        {
            LogHelper.Write("Do ExitCommand");
            if (MainViewModelItems != null)
            {
                foreach (IItemViewModel model in MainViewModelItems)
                {
                    if (model.CancelCommand.CanExecute())
                    {
                        model.CancelCommand.Execute();
                    }
                }
            }
            if (OtherViewModelItems != null)
            {
                foreach (IItemViewModel model in OtherViewModelItems)
                {
                    if (model.CancelCommand.CanExecute())
                    {
                        model.CancelCommand.Execute();
                    }
                }
            }
            LogHelper.Write("Done ExitCommand");
        }

        #region OpenSettingPanel

        /// <summary>
        /// 画面のプロパティを開く処理
        /// </summary>
        public DelegateCommand OpenDispPropCommand
        {
            get
            {
                if (_opendisppropCommand == null)
                {
                    _opendisppropCommand = new DelegateCommand(DoOpenDispProp, canOpenDispProp);
                }
                return _opendisppropCommand;
            }
        }

        private bool canOpenDispProp()
    {
        return true;
    }

        private void DoOpenDispProp()
        {
            // Opens the display settings applet by file name; no result is awaited.
            System.Diagnostics.Process.Start("desk.cpl");
        }

        #endregion


        #region Singleton
        public static MainWindowViewModel Instance
        {
            get { return _instance; }
        }

        static MainWindowViewModel()
        {
            // Runs on first use of the type, so the pages, culture and launch selection are set up
            // at that point.
            _instance = new MainWindowViewModel();
        }

        private MainWindowViewModel()
        {
            _model = DspConfModel.Instance;
            _itemmanagermodel = ItemManagerModel.Instance;
            IsShowDefaultButton = true;

            MainViewModelItems = new ObservableCollection<IItemViewModel>();
            OtherViewModelItems = new ObservableCollection<IItemViewModel>();
            // Level 0 of the item manager fills the main list and level 1 the other list; deeper
            // levels are not read.
            if (_itemmanagermodel.ItemDepth > 0)
            {
                foreach (IItemViewModel item in _itemmanagermodel[0])
                {
                    MainViewModelItems.Add(item);
                }
            }
            if (_itemmanagermodel.ItemDepth > 1)
            {
                foreach (IItemViewModel item in _itemmanagermodel[1])
                {
                    OtherViewModelItems.Add(item);
                }
            }

            // Application.Properties returns null for a missing key, so without /locale no page
            // culture is changed.
            System.Globalization.CultureInfo ci = App.Current.Properties["culture"] as System.Globalization.CultureInfo;
           
            for (int i = 0; i < MainViewModelItems.Count; i++)
            {
                // IDs are positions taken before unsupported pages are removed, so survivors keep
                // them, e.g. removing the second of three leaves IDs 0 and 2.
                MainViewModelItems[i].ID = i;

                Uri uri = new Uri(MainViewModelItems[i].GetResourceUri(), UriKind.RelativeOrAbsolute);
                // The page's resource dictionary is merged and its culture applied before
                // InitializeComponent builds the page.
                App.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = uri });
                if (ci != null)
                {
                    MainViewModelItems[i].ChangeCulture(ci);
                }
                MainViewModelItems[i].InitializeComponent();
            }
            
            for (int i = 0; i < OtherViewModelItems.Count; i++)
            {
                OtherViewModelItems[i].ID = i;

                Uri uri = new Uri(OtherViewModelItems[i].GetResourceUri(), UriKind.RelativeOrAbsolute);
                App.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = uri });
                if (ci != null)
                {
                    OtherViewModelItems[i].ChangeCulture(ci);
                }
                OtherViewModelItems[i].InitializeComponent();
            }

            // このシステムで動作しない項目は一覧に表示せず、起動時や /launch でも選ばない
            foreach (IItemViewModel item in MainViewModelItems.Concat(OtherViewModelItems).Where(page => !page.IsSupprotedBySystem).ToList())
            {
                MainViewModelItems.Remove(item);
                // Removing from the list that does not hold the item has no effect.
                OtherViewModelItems.Remove(item);
            }

            OnPropertyChanged("MainViewModelItems", "OtherViewModelItems");

            // The other section is offered only when at least one other page survived.
            IsShowOtherSettings = OtherViewModelItems.Count > 0;

            string name = App.Current.Properties["launch"] as string;
            // Runs after the removal, so only supported pages can be chosen.
            SelectItem(name);
            
            // Hooked so pages are cancelled on every shutdown path, not only through the Cancel
            // button.
            App.Current.Exit += new System.Windows.ExitEventHandler(Current_Exit);
        }

        private void Current_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            if (!_isexited)
            {
                ExitCommand();
            }
            _isexited = true;               
        }

        private void ShowMessageAndDoRequireStage(ApplyStage stage, out bool isexit)
        {
            isexit = false;
            // ApplyStage is tested as a flag set; only the Session bit triggers the logoff prompt.
            if ((stage & ApplyStage.Session) == ApplyStage.Session)
            {
                MessageBoxWindow win = new MessageBoxWindow(Resources.Warn_Logoff, Resources.Button_LogoffNow, Resources.Button_LogoffLater);
                bool? ret = win.ShowDialog();
                // True only when the dialog returned true; false or null keeps the session.
                if (ret.GetValueOrDefault() && ret != null)
                {
                    // isexit reports the logoff so Apply shuts down; the ExitWindowsEx result is
                    // not checked.
                    NativeMethods.ExitWindowsEx(NativeMethods.ExitWindows.LogOff, 0);
                    isexit = true;
                }
            }
        }

        public void SelectItem(String name)
        {
            // With no launch target the first main page is selected, or nothing when the list is
            // empty.
            if (string.IsNullOrEmpty(name))
            {
                if (MainViewModelItems != null && MainViewModelItems.Count > 0)
                {
                    SelectedValueInMain = MainViewModelItems[0];
                }
                return;
            }

            for (int i = 0; i < MainViewModelItems.Count; i++)
            {
                // A page with an empty NameSpace is skipped here and can only match by bare Name
                // below.
                if (!string.IsNullOrEmpty(MainViewModelItems[i].NameSpace))
                {
                    string nameSpace = string.Format("{0}.{1}", MainViewModelItems[i].NameSpace, MainViewModelItems[i].Name);
                    if (nameSpace == name)
                    {
                        SelectedValueInMain = MainViewModelItems[i];
                        return;
                    }
                }
            }
            for (int i = 0; i < OtherViewModelItems.Count; i++)
            {
                if (!string.IsNullOrEmpty(OtherViewModelItems[i].NameSpace))
                {
                    string nameSpace = string.Format("{0}.{1}", OtherViewModelItems[i].NameSpace, OtherViewModelItems[i].Name);
                    if (nameSpace == name)
                    {
                        SelectedValueInOther = OtherViewModelItems[i];
                        return;
                    }
                }
            }

            // The bare-Name pass runs only after no qualified match, so "Scale" selects the page
            // "Display.Scale"; main wins over other in each pass, and an unmatched name leaves the
            // selection as it was, which at construction means none.
            for (int i = 0; i < MainViewModelItems.Count; i++)
            {
                if (MainViewModelItems[i].Name == name)
                {
                    SelectedValueInMain = MainViewModelItems[i];
                    return;
                }
            }
            for (int i = 0; i < OtherViewModelItems.Count; i++)
            {
                if (OtherViewModelItems[i].Name == name)
                {
                    SelectedValueInOther = OtherViewModelItems[i];
                    return;
                }
            }
        }
        #endregion
    }
}
