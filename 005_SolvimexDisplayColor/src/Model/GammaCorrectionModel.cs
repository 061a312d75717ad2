/*
 * Exposes one shared switch that turns the tuned color profile on or off. Loading, applying,
 * saving and publishing are all passed on to a single ColorSettings instance. The enabled flag in
 * the user configuration is the live state, and a separate baseline holds the value last
 * committed, so callers can toggle freely and then either commit or revert. Turning the profile on
 * applies the user or system curves; turning it off restores the driver's curves.
 */
using Solvimex.Display.Color.Modules;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Color.Tools;
using System.Collections.Generic;
using Solvimex.Utility.Configuration;
using Solvimex.Display.MessageWindow.Base;

namespace Solvimex.Display.Color.Model
{
	public class GammaCorrectionModel : ModelBase
	{
        private static readonly GammaCorrectionModel _instance = new GammaCorrectionModel();
		private ColorSettings _settings;
        /// <summary>
        /// Enabled state as of construction or the last DoCommit; IsModified and RevertSettings
        /// compare against it.
        /// </summary>
        private bool _oldIsEnabled;

        private GammaCorrectionModel()
        {
            _settings = new ColorSettings();
            this.IsSupportedSystem = _settings.IsSupportedSystem;
            if (_settings.UserConfig != null)
            {
                _oldIsEnabled = _settings.UserConfig.IsEnabled;
                // A disabled profile leaves the screen as the driver set it; only an enabled one
                // is pushed at startup.
                if (!_settings.UserConfig.IsEnabled) return;
                _settings.ApplyConfiguration();
            }
        }

        public static GammaCorrectionModel Instance
        {
            get
            {
                return _instance;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _settings.UserConfig.IsEnabled;
            }
            set
            {
                if (_settings.UserConfig.IsEnabled == value) return;
                // Only an off-to-on change applies the profile. An on-to-off change restores the
                // driver curves, which also clears IsEnabled and IsUseUserConfig before the flag
                // is set to the new value below.
                if (!_settings.UserConfig.IsEnabled && value)
                    ApplyConfiguration();
                else ResetToDriverSettings();
                _settings.UserConfig.IsEnabled = value;
            }
        }

        public bool IsModified
        {
            get
            {
                return _settings.UserConfig.IsEnabled != this._oldIsEnabled;
            }
        }

        public bool IsSupportedSystem
        {
            get; private set;
        }

        public void DoCommit()
        {
            _settings.SaveToUserProfile();
            // The baseline moves after saving, so a later RevertSettings returns to this committed
            // state.
            _oldIsEnabled = _settings.UserConfig.IsEnabled;
            PublishSettings();
        }

        public void PublishSettings()
        {
            _settings.PublishSettings(_settings.UserConfig);
        }

        public void ApplyConfiguration()
        {
            _settings.ApplyConfiguration();
        }

        public void ResetToDefault()
        {
            _settings.ResetToDefault();
        }

        public void ResetToDriverSettings()
        {
            _settings.ResetToDriverSettings();
        }

        public void RevertSettings()
        {
            if (!IsModified) return;
            _settings.UserConfig.IsEnabled = _oldIsEnabled;
            if (_settings.UserConfig.IsEnabled)
            {
                ApplyConfiguration();
                return;
            }
            // Going back to disabled: driver entries whose output technology ColorTools reports as
            // default get their gamma ramp turned back on, the opposite of the flag ColorSettings
            // clears at startup when the profile is enabled. The driver curves are then reapplied.
            foreach (KeyValuePair<string, ColorConfig> kv in _settings.DriverConfig.Configs)
            {
                OutputTechnology tech = ColorTools.FindOutputTechnology(kv.Key);
                if (ColorTools.IsSameAsDefault(tech))
                {
                    _settings.DriverConfig.Configs[kv.Key].IsUseGammaRamp = true;
                }
            }
            ResetToDriverSettings();
        }

        public ConfigData GetConfigData()
        {
            return _settings.GetConfigData();
        }
        
    }
}
