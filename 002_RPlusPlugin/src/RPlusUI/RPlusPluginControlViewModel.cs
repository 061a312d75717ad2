/*
 * Backs the settings page with two on/off choices, image sharpening and demo mode. It also keeps
 * their values as last loaded or committed, and whether each may be changed. The first read of a
 * main property runs Initialize, which subscribes to the Settings change event and loads both
 * choices from the status flags, so Settings must be assigned before the page binds. Setters raise
 * change notifications for the preview image and for dependent enablement. Commit writes the
 * combined flags and makes them the new baseline, Default switches both off in memory only, and
 * preview images come from Settings by status.
 */
using Microsoft.Win32;
using RPlusPluginCommon;
using RPlusPluginCommon.Enums;
using RPlusPluginCommon.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Solvimex.Utility.Misc;

namespace RPlusPlugin.RPlusUI
{
    public class RPlusPluginControlViewModel : IViewModel, INotifyPropertyChanged
    {
        private bool _Initialized;
        private ResolutionStatus oldResolutionStatus = ResolutionStatus.DEMO_ON;

        //It is used by this control exclusively.
        private bool _OrgResolutionPlusEnabled;
        /// <summary>
        /// Baseline that CanDoCommit compares against; set after loading in Initialize and after a
        /// successful write in DoCommit.
        /// </summary>
        private bool _OrgDemoModeEnabled;
        //

        //It is used by this control exclusively.
        private bool isResolutionPlusEnabled;
        private bool isDemoModeEnabled;
        private bool isResolutionPlusUseable;
        private bool isDemoModePlusUseable;
        //

        #region コンストラクタ

        public RPlusPluginControlViewModel()
        {
        }

        #endregion

        private void Initialize()
        {
            // The flag is set first because the property reads inside this method call Initialize
            // again, and those nested calls must return at once instead of recursing.
            if (!_Initialized)
            {
                _Initialized = true;
                Settings.ResolutionDemoEnalbedChanged += SettingChanged;

                // Example: a status with both RESOLUTION_ON and DEMO_ON gives true and true; with
                // only RESOLUTION_ON it gives true and false.
                ResolutionStatus resolutionStaus = Settings.GetResolutionStatus();
                IsResolutionPlusEnabled = (resolutionStaus & ResolutionStatus.RESOLUTION_ON) == ResolutionStatus.RESOLUTION_ON;
                IsDemoModeEnabled = (resolutionStaus & ResolutionStatus.DEMO_ON) == ResolutionStatus.DEMO_ON;
                // The baseline is copied after this refresh, so a freshly loaded page reports no
                // pending commit.
                SettingChanged();
                _OrgResolutionPlusEnabled = IsResolutionPlusEnabled;
                _OrgDemoModeEnabled = IsDemoModeEnabled;
            }
        }

        /// <summary>
        /// Requestment for response to commit event
        /// </summary>
        /// <returns>Commit process is required or not.</returns>
        public bool CanDoCommit()
        {
            // True when either choice differs from its baseline.
            return
                !(_OrgResolutionPlusEnabled == IsResolutionPlusEnabled) ||
                !(_OrgDemoModeEnabled == IsDemoModeEnabled);
        }

        /// <summary>
        /// Command to commit event
        /// </summary>
        public void DoCommit()
        {
            // If SetResolutionStatus throws, the exception is swallowed and the baseline stays as
            // it was, so CanDoCommit keeps returning true.
            try
            {
                Settings.SetResolutionStatus(GetResolutionStatus());
                _OrgResolutionPlusEnabled = IsResolutionPlusEnabled;
                _OrgDemoModeEnabled = IsDemoModeEnabled;
            }
            catch (Exception)
            {
            }
        }

        public void DoDefault()
        {
            // Only the in-memory values change; nothing reaches Settings until DoCommit, and if
            // the baseline is already both off, CanDoCommit returns false afterwards.
            SetResolutionPlusAndDemoMode(false, false);
        }

        /// <summary>
        /// 指定したヘルプファイルを開く
        /// </summary>
        public void DoHelp()
        {
            // The help folder is chosen per language by inserting CurrentLanguage from the shared
            // RPlusPluginViewModel instance into the path.
            HTMLHelpManager.LaunchHelpFile("C:\\Program Files\\ExampleVendor\\ExampleVendor Smart View Utility\\help\\ResolutionPlus\\" + RPlusPluginViewModel.Instance.CurrentLanguage + "\\index.hta");
        }


        #region プロパティ

        /// <summary>
        /// 設定
        /// </summary>
        public RPlusPluginSetting Settings { get; set; }

        /// <summary>
        /// RESOLUTION+のOn/Off変更データを設定・取得する
        /// </summary>
        public bool IsResolutionPlusEnabled
        {
            get { Initialize(); return isResolutionPlusEnabled; }
            set
            {
                isResolutionPlusEnabled = value;
                // IsDemoModePlusUseable is notified too, since its value depends on this flag.
                FireProcpertyChanged("IsResolutionPlusEnabled");
                FireProcpertyChanged("BackImageSource");
                FireProcpertyChanged("IsDemoModePlusUseable");
            }
        }

        /// <summary>
        /// デモ MODEのOn/Off変更データを設定・取得する
        /// </summary>
        public bool IsDemoModeEnabled
        {
            get { Initialize(); return isDemoModeEnabled; }
            set
            {
                oldResolutionStatus = GetResolutionStatus();
                isDemoModeEnabled = value;
                FireProcpertyChanged("IsDemoModeEnabled");
                FireProcpertyChanged("BackImageSource");
            }
        }

        /// <summary>
        /// RESOLUTION+のOn/Off設定が可能かを取得する
        /// </summary>
        public bool IsResolutionPlusUseable
        {
            get { Initialize(); return isResolutionPlusUseable; }
            set { isResolutionPlusUseable = value; FireProcpertyChanged("IsResolutionPlusUseable"); }
        }

        /// <summary>
        /// デモ MODEのOn/Off設定が可能かを取得する
        /// </summary>
        public bool IsDemoModePlusUseable
        {
            // Demo mode is usable only when Settings allows it and sharpening is on; for example,
            // DemoEnable true with sharpening off gives false.
            get { Initialize(); return (isDemoModePlusUseable && IsResolutionPlusEnabled); }
            set { isDemoModePlusUseable = value; FireProcpertyChanged("IsDemoModePlusUseable"); }
        }
        
        /// <summary>
        /// Writes the backing fields directly so each notification is raised once, after both
        /// values have changed.
        /// </summary>
        private void SetResolutionPlusAndDemoMode(bool resolutionPlusEnabled, bool demoModeEnabled)
        {
            oldResolutionStatus = GetResolutionStatus();
            isResolutionPlusEnabled = resolutionPlusEnabled;
            isDemoModeEnabled = demoModeEnabled;
            FireProcpertyChanged("IsResolutionPlusEnabled");
            FireProcpertyChanged("IsDemoModeEnabled");
            FireProcpertyChanged("BackImageSource");
            FireProcpertyChanged("IsResolutionPlusUseable");
            FireProcpertyChanged("IsDemoModePlusUseable");
        }

        private ResolutionStatus GetResolutionStatus()
        {
            // Flags are ORed onto UNKNOWN; with both choices off the result stays UNKNOWN, the
            // same status LeftImageSource passes.
            ResolutionStatus status = ResolutionStatus.UNKNOWN;
            if (IsResolutionPlusEnabled) { status |= ResolutionStatus.RESOLUTION_ON; }
            if (IsDemoModeEnabled) { status |= ResolutionStatus.DEMO_ON; }
            return status;
        }

        public ImageSource LeftImageSource
        {
            // Each read builds a new BitmapImage from the URI that Settings returns.
            get { return new BitmapImage(Settings.GetSampleImage(ResolutionStatus.UNKNOWN)); }
        }

        public ImageSource BackImageSource
        {
            // The image depends only on demo mode: on gives RESOLUTION_ON with DEMO_ON, off gives
            // RESOLUTION_ON alone, whatever IsResolutionPlusEnabled is.
            get { return new BitmapImage(Settings.GetSampleImage(IsDemoModeEnabled ? (ResolutionStatus.RESOLUTION_ON | ResolutionStatus.DEMO_ON) : ResolutionStatus.RESOLUTION_ON)); }
        }

        public string LogImagePath { get; set; }

        public ImageSource LogoImageSource
        {
            // LogImagePath must hold an absolute URI; new Uri throws on null or a relative string.
            get { return new BitmapImage(new Uri(LogImagePath)); }
        }

        #endregion #プロパティ

        /// <summary>
        /// TVR Settings are changed.
        /// </summary>
        private void SettingChanged()
        {
            // Runs at initialization and whenever Settings raises ResolutionDemoEnalbedChanged; it
            // refreshes both usable flags, then writes the current status back.
            IsResolutionPlusUseable = Settings.ResolutionEnable;
            IsDemoModePlusUseable = Settings.DemoEnable;
            Settings.SetResolutionStatus(GetResolutionStatus());
        }

        public void FireProcpertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        IEnumerable<CommandBinding> IViewModel.Commandbinds
        {
            // The page exposes no command bindings.
            get { return null; }
        }
    }
}
