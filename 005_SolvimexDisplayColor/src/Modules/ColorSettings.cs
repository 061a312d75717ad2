/*
 * Loads, applies, saves and shares the color profile as three containers: system settings from
 * common program data, user settings from the user profile, and driver settings read through
 * ColorTools. The constructor does all the loading. It decides whether the system is supported,
 * reconciles the user's enabled flag with a public copy and adjusts the driver gamma-ramp flags.
 * Later calls apply one container to the screen, write the user container as XML plus one binary
 * lookup table per output, and publish the effective container to a public folder and to a media
 * player's folder. The class also acts as a configuration plugin that applies a saved settings
 * file at the volatile stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Color.Tools;
using Solvimex.Display.Control;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;
using Solvimex.Utility.BaseType;

namespace Solvimex.Display.Color.Modules
{
	public class ColorSettings : IConfigModulePlugin, IConfigPlugin<ConfigData>
	{
		private readonly string _name = "Solvimex.Display.Color";
		private readonly string SettingsFileName = "Color\\ColorSettings.xml";
        private readonly string SettingsFileNameBase = "Color\\Data";
        /// <summary>
        /// Stays empty when initalize returns early, that is, when the system file is missing or
        /// has no entry for the supported output.
        /// </summary>
        private string _settingsfile = String.Empty;
        private string _settingsfilebase = String.Empty;

        public ColorConfigContainer SysConfig { get; set; }
        public ColorConfigContainer UserConfig { get; set; }
        public ColorConfigContainer DriverConfig { get; set; }
        public bool IsSupportedSystem { get; set; }
        public string SettingsFullPath { get { return _settingsfile; } }

        public ColorSettings()
		{
            // initalize can return before assigning every container, so any that is still null is
            // replaced by an empty one.
            initalize();
            if (UserConfig == null) UserConfig = new ColorConfigContainer();
            if (SysConfig == null) SysConfig = new ColorConfigContainer();
            if (DriverConfig == null) DriverConfig = new ColorConfigContainer();
        }

        private void initalize()
        {
            IsSupportedSystem = false;
            string sysFilename = string.Format("{0}{1}", ProfileClass.CommonProgramDataFolderName, SettingsFileName);
            SysConfig = XMLSerializable<ColorConfigContainer>.LoadFromXMLFile(sysFilename);
            if (SysConfig == null) return;
            // Support depends only on the system file having an entry for this one output
            // technology. If it has none, initalize stops here, user settings are not loaded, and
            // the constructor falls back to empty containers.
            foreach (OutputTechnology tech in new OutputTechnology[] { OutputTechnology.INTERNAL })
            {
                string outputName = tech.ToString();
                if (!SysConfig.Configs.ContainsKey(outputName)) return;
                IsSupportedSystem = true;
                break;
            }

            _settingsfile = string.Format("{0}{1}", ProfileClass.ProfileFolderName, SettingsFileName);
            _settingsfilebase = string.Format("{0}{1}", ProfileClass.ProfileFolderName, SettingsFileNameBase);
            if (File.Exists(_settingsfile))
            {
                UserConfig = XMLSerializable<ColorConfigContainer>.LoadFromXMLFile(_settingsfile);
            }
            if (UserConfig == null)
            {
                // First run, or a file that could not be read: the profile starts enabled but using
                // the system curves, and is saved at once so the file exists next time.
                UserConfig = new ColorConfigContainer();
                UserConfig.IsEnabled = true;
                UserConfig.IsUseUserConfig = false;
                this.SaveToUserProfile();
            }
            this.updateDriverSettings();

            string publicColorFilename = string.Format("{0}Color\\colorsettings.xml", ProfileClass.PublicProfileFolderName);
            // An existing public copy wins for the enabled flag, so a change written there is
            // adopted and saved to the user profile. Without one, the current settings are
            // published to create it.
            if (File.Exists(publicColorFilename))
            {
                ColorConfigContainer publicColorConfig = XMLSerializable<ColorConfigContainer>.LoadFromXMLFile(publicColorFilename);
                if (publicColorConfig != null)
                {
                    if (publicColorConfig.IsEnabled != UserConfig.IsEnabled)
                    {
                        UserConfig.IsEnabled = publicColorConfig.IsEnabled;
                        this.SaveToUserProfile();
                    }
                }
            }
            else
            {
                PublishSettings(UserConfig);
            }

            if (UserConfig.IsEnabled)
            {
                // With the profile enabled and the system settings matching the defaults, enabled
                // driver entries stop using their gamma ramp. Only entries marked enabled by
                // updateDriverSettings are affected.
                if (ColorTools.IsSameAsDefault(SysConfig))
                {
                    foreach (KeyValuePair<string, ColorConfig> kv in DriverConfig.Configs)
                    {
                        if (!DriverConfig.Configs[kv.Key].IsEnabled) continue;
                        DriverConfig.Configs[kv.Key].IsUseGammaRamp = false;
                    }
                }
                else
                {
                    // Undefine system setting
                    UserConfig.IsEnabled = false;
                    // The disabled state is both saved and published, so the public copy and the
                    // media player see it too.
                    this.SaveToUserProfile();
                    this.PublishSettings(UserConfig);
                }
            }
        }

        private void updateDriverSettings()
        {
            string outputName = OutputTechnology.INTERNAL.ToString();
            DriverConfig = ColorTools.GetConfig();
            // Only the supported output is marked enabled, which is what the startup loop checks
            // before clearing its gamma-ramp flag.
            if (DriverConfig.Configs.ContainsKey(outputName))
            {
                DriverConfig.Configs[outputName].IsEnabled = true;
            }
        }

        public ConfigData CaptureConf()
        {
            return new ConfigData() {
            };
        }

        public bool DoConf(ConfigData data, ApplyStage stage)
        {
            // Only the volatile stage is handled; any other stage reports false.
            if (stage != this.VolatileStage) return false;
            // The stored URI uses the environment-variable form of the profile path written by
            // GetSourceUri, so it is expanded before use.
            string uri = ConfigData.ExpandSourceUri(data.SourceUri);
            if (String.IsNullOrEmpty(uri)) return false;
            Uri instUri = new System.Uri(uri);
            if (!instUri.IsFile) return false;
            try
            {
                ColorConfigContainer settings = XMLSerializable<ColorConfigContainer>.LoadFromXMLFile(instUri.LocalPath);
                if (settings == null) return false;
                // The loaded settings are published even when disabled. A disabled file then
                // counts as success without touching the screen.
                this.PublishSettings(settings);
                if (!settings.IsEnabled) return true;
                // Enabled settings apply their own curves only when marked as user config;
                // otherwise the system curves are applied.
                return ColorTools.ApplyConfig(settings.IsUseUserConfig ? settings : this.SysConfig);
            }
            catch (Exception e)
            {
                LogHelper.Write(e.Message);
                return false;
            }
        }

        public ApplyStage GetRequireStage(ConfigData data)
        {
            return this.VolatileStage;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public ApplyStage NonVolatileStage
        {
            get
            {
                return ApplyStage.NonVolatile;
            }
        }

        public ApplyStage VolatileStage
        {
            get
            {
                return ApplyStage.Volatile;
            }
        }

        public void PublishSettings(ColorConfigContainer configs)
        {
            if (!configs.IsEnabled)
            {
                PublishToPublic(configs);
                return;
            }
            if (configs.IsUseUserConfig)
            {
                PublishToPublic(configs);
            }
            else
            {
                // If SysConfigs use the recommended settings, they should be different from the
                // settings of the driver.
                PublishToPublic(SysConfig);
            }
        }
        /// <summary>
        /// user settings file export method to all user accessible file.
        /// </summary>
        /// <param name="configs"></param>
        private void PublishToPublic(ColorConfigContainer configs)
        {
            string publicColorFolder = string.Format("{0}Color\\",ProfileClass.PublicProfileFolderName);
            if(!Directory.Exists(publicColorFolder)) Directory.CreateDirectory(publicColorFolder);
            string publicColorKey = string.Format("{0}colorsettings.xml", publicColorFolder);
            // The public copy is always written, and the folder is created when missing.
            configs.SaveToXMLFile(publicColorKey);

            // For Media Player.
            string mpfolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
				+ @"\Packages\sMedioforSolvimex.SOLVIMEXMediaPlayerbysMedioTrueLin_679ekb9hp1h62\LocalState\";

            // The media player folder is written only if it already exists; it is never created.
            if (Directory.Exists(mpfolder))
			{
                string mpColorKey = string.Format("{0}colorsettings.xml", mpfolder);
                configs.SaveToXMLFile(mpColorKey);
            }
        }

        public void ApplyConfiguration()
        {
            ColorTools.ApplyConfig(this.UserConfig.IsUseUserConfig ? this.UserConfig : this.SysConfig);
        }

        public void SaveToUserProfile()
        {
            string path = string.Format("{0}Color", ProfileClass.ProfileFolderName);
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            // Each output gets its own binary table, Data_<key>.data under the profile's Color
            // folder. Its path is stored in the config before the XML is written, so the XML
            // refers to it.
            foreach (KeyValuePair<string, ColorConfig> kv in UserConfig.Configs)
            {
                string allUsersFile = string.Format("{0}_{1}.data", _settingsfilebase, kv.Key);
                LUTSTRUCT<UInt16> currentColors = kv.Value.GetGammaLutStructure();
                currentColors.SaveToBinaryFile(allUsersFile);
                UserConfig.Configs[kv.Key].ColorsBinFile = allUsersFile;
            }

            UserConfig.SaveToXMLFile(_settingsfile);
        }
        
        public void ResetToDefault()
        {
            // Returns to the recommended system curves, enabled but not using user config. Nothing
            // is saved or published here; GammaCorrectionModel.DoCommit does that.
            UserConfig.IsEnabled = true;
            UserConfig.IsUseUserConfig = false;
            ColorTools.ApplyConfig(SysConfig);
        }

        public void ResetToDriverSettings()
        {
            // Disables the profile and applies the driver curves, again without saving or
            // publishing.
            UserConfig.IsEnabled = false;
            UserConfig.IsUseUserConfig = false;
            ColorTools.ApplyConfig(DriverConfig);
        }

        #region IConfigModulePlugin members
        public string GetSourceUri()
        {
            // DoConf expands this environment-variable form with ConfigData.ExpandSourceUri before
            // loading the file.
            return String.Format("file://{0}Color/ColorSettings.xml", ProfileClass.ProfileFolderUriWithEnv);
        }

        public ConfigData GetDefault()
        {
            ConfigData ret = null;
            // Unsupported systems get null. Otherwise the enabled flag is first synced from the
            // public copy as at startup, and the profile is applied if enabled. It is then saved
            // and published in every case before the source URI is returned.
            if (this.IsSupportedSystem)
            {
                string publicColorFilename = string.Format("{0}Color\\colorsettings.xml", ProfileClass.PublicProfileFolderName);
                if (File.Exists(publicColorFilename))
                {
                    ColorConfigContainer publicColorConfig = XMLSerializable<ColorConfigContainer>.LoadFromXMLFile(publicColorFilename);
                    if (publicColorConfig != null)
                    {
                        if (publicColorConfig.IsEnabled != UserConfig.IsEnabled)
                        {
                            UserConfig.IsEnabled = publicColorConfig.IsEnabled;
                            this.SaveToUserProfile();
                        }
                    }
                }
                if (UserConfig.IsEnabled)
                {
                    ApplyConfiguration();
                }
                this.SaveToUserProfile();
                this.PublishSettings(UserConfig);
                ret = GetConfigData();
            }
            return ret;
        }

        internal ConfigData GetConfigData()
        {
            return new Solvimex.Utility.Configuration.ConfigData() {
                SourceUri = this.GetSourceUri()
            };
        }
        #endregion
    }
}
