/*
 * Builds and holds the single shared model of text-size choices. On first initialization it reads
 * scale definitions from an XML file next to the assembly and compares the system DPI with the
 * base DPI stored under the current user's registry key. It then either loads the preset profile
 * files or calculates new presets from the system scale and panel DPI and writes them. Next it
 * fills a table of custom scales at fixed steps, gives every entry a mouse speed relative to the
 * base preset, and selects the entry matching the saved settings. Callers pick a kind and call
 * CommitSettings, which applies the chosen metrics in stages and saves them as the current
 * settings file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Solvimex.Utility.BaseType;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;
using Solvimex.Display.MessageWindow.Base;

using Solvimex.Display.TextScale.Modules;

namespace Solvimex.Display.TextScale.Model {
	public class TextScaleModel : ModelBase {
		/// <summary>
		/// Mouse speed of the base preset; every other entry gets this value scaled inversely to
		/// its text scale in calcMouseSpeed.
		/// </summary>
		private readonly double _defaultMouseSpeed = 8.0;

		/// <summary>
		/// Presets keyed by kind (Native, Normal, Small, Large and the one Custom slot), sorted so
		/// ScenarioList and the loops below always see the same order.
		/// </summary>
		internal SortedDictionary<TextSizeType, WindowMetricsClass> _wmScenarios
			= new SortedDictionary<TextSizeType, WindowMetricsClass>();
		/// <summary>
		/// Every custom step keyed by its scale percentage: Min to Max in Step increments, plus
		/// each preset's own scale. Custom selections are cloned from here, so editing the Custom
		/// slot never changes these entries.
		/// </summary>
		internal SortedDictionary<int, WindowMetricsClass> _wmScales
			= new SortedDictionary<int, WindowMetricsClass>();
		
		private bool _isAdjustMouseSpeed;

		private static TextScaleModel _singleton = null;
		private static object _lockinstance = new object();

        /// <summary>
        /// Baseline that IsModified compares against, taken after loading or by SyncOldToSelected;
        /// starts at 100/100 so it has values before initialization.
        /// </summary>
        private TextScaleSettingItem _oldsettings = new TextScaleSettingItem(100, 100, false , true);

        private TextSizeType _selectedKind;
        /// <summary>
        /// Builds a new kind-to-title map on every read, so callers get a copy and never touch the
        /// presets themselves.
        /// </summary>
        public SortedDictionary<TextSizeType, string> ScenarioList {
            get {
                SortedDictionary<TextSizeType, string> instance
                    = new SortedDictionary<TextSizeType, string>();
                foreach (var item in _wmScenarios) {
                    instance.Add(item.Key, item.Value.Title);
                }
                return instance;
            }
        }

        public TextSizeType SelectedKind {
            get { return _selectedKind; }
            set {
                // Choosing any preset turns mouse-speed adjustment back on; only Custom keeps the
                // user's choice. SelectKind bypasses this rule.
                if (value != TextSizeType.Custom) {
                    IsAdjustMouseSpeed = true;
                }
                _selectedKind = value;
                OnPropertyChanged("SelectedKind");
            }
        }

        public WindowMetricsClass SelectedItem {
            get {
                // Before initialization, or for a kind with no entry, a blank WindowMetricsClass
                // is returned instead of null, so bindings can still read its members.
                if (_wmScenarios.ContainsKey(SelectedKind)) {
                    return _wmScenarios[SelectedKind];
                }
                return new WindowMetricsClass();
            }
        }


        public int MaxTextScaleSize { get; set; }
        public int MinTextScaleSize { get; set; }
        public int StepTextScaleSize { get; set; }

        public bool IsReady { get; private set; }
		public bool IsAdjustMouseSpeed { 
			get { return _isAdjustMouseSpeed; } 
			set {
				_isAdjustMouseSpeed = value;
				OnPropertyChanged("IsAdjustMouseSpeed");
			} 
		}

        public virtual bool IsModified {
            get {
                // In per-display mode only a change of the switch itself counts, because
                // CommitSettings applies no scale in that mode.
                if (IsScaleAllDisplay) {
                    return !(this.SelectedItem.VirtualDPI.Scale == _oldsettings.VirtualDPI
                        && this.SelectedItem.VirtualDPI.Scale == _oldsettings.RealDPI
                        && this.IsAdjustMouseSpeed == _oldsettings.IsAdjustMouseSpeed
                        && this.IsScaleAllDisplay == _oldsettings.IsScaleAllDisplay);
                } else {
                    return !(this.IsScaleAllDisplay == _oldsettings.IsScaleAllDisplay);
                }
            }
            set {
            }
        }
		
		public TextSizeType BaseTextSizeKind { get; set; }

        private string _profiledirname = string.Empty;
        private string _profilefullname = string.Empty;

        public bool IsSupportPerMonitorDPI { get; set; }
		
        public bool IsScaleAllDisplay { get; set; }

		private ConfigDataContainer _configs = new ConfigDataContainer();

		public ApplyStage RequireStage { get; set; }
		
		//Methods

        private TextScaleModel() {
            IsReady = false;

            // Without per-monitor support the shared scaling mode is forced on; with it, the
            // current OS setting decides the starting mode.
            IsSupportPerMonitorDPI= Solvimex.Utility.Configuration.OS.ConfigurationDPI.IsSupportPerMonitorDPI();
            if (!IsSupportPerMonitorDPI) {
                IsScaleAllDisplay = true;
            }
            else {
                IsScaleAllDisplay = Utility.Configuration.OS.ConfigurationDPI.GetEnableWin8DpiScaling();
            }
        }

		
		/// <summary>
		/// The lock ensures concurrent first calls create only one instance. ResetInstance replaces
		/// it unconditionally, so the next caller gets an uninitialized model.
		/// </summary>
		public static TextScaleModel GetInstance() {
			lock (_lockinstance) {
				if (_singleton == null) {
					_singleton = new TextScaleModel();
				}
				return _singleton;
			}
        }

        public static TextScaleModel ResetInstance() {
			lock (_lockinstance) {
                _singleton = new TextScaleModel();
                return _singleton;
			}
        }

        public async Task InitalizeAsync() {
            await InitalizeAsync(null);
        }

        public async Task InitalizeAsync(IProgress<int> progress) {
			// Initialization runs only once: IsReady is set in the finally block even when loading
			// fails, and the failure becomes an error on IsReady instead of an exception. The
			// IsModified baseline is taken only when loading succeeds.
			if (! IsReady) {
                try {
                    await initalizeData(progress);
                    _oldsettings = new TextScaleSettingItem(
                        SelectedItem.VirtualDPI.Scale,
                        SelectedItem.RealDPI.Scale,
                        IsAdjustMouseSpeed,
                        IsScaleAllDisplay);
                } catch (Exception e) {
                    SetError("IsReady", e.Message);
                } finally {
                    IsReady = true;
                    OnPropertyChanged("IsReady");
                }
            }
		}

        private async Task initalizeData(IProgress<int> progress) {
            var dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            
            // Presets are stored as <kind>.xml in this folder, and the current selection as
            // TextScaleSettings.xml beside them.
            _profiledirname = string.Format("{0}TextScale\\"
                , Solvimex.Utility.Configuration.ProfileClass.ProfileFolderName);
            _profilefullname = string.Format("{0}TextScaleSettings.xml", _profiledirname);

            //Default Value
            MaxTextScaleSize = 300;
            MinTextScaleSize= 100;
            StepTextScaleSize = 25;

            //for Text Scale Scenario
            var pathscales = string.Format("{0}{1}",dir,"\\profile\\TextScale\\scales.xml");

			if (progress != null) {
				progress.Report(0);
			}
            // The shipped definitions are keyed by scale percentage as text. If the file cannot be
            // read, an empty container is used and every scale is then generated by
            // MakeCustomByScale.
            _configs 
                = await XMLSerializable<ConfigDataContainer>.LoadFromXMLFileAsync(pathscales);
            if (_configs == null) {
                LogHelper.Write("Cannot Load File"+ pathscales);
                _configs = new ConfigDataContainer();
            }

            if (progress != null) {
				progress.Report(25);
			}

            //Read System Setting
            var currDPI = GetSystemDPI();

           
            // Stored presets are deleted and rebuilt in two cases: on a per-monitor system where
            // the migration flag is not yet set, or when the system DPI differs from the stored
            // base DPI. Clearing also deletes the saved selection file.
            if (IsSupportPerMonitorDPI && !IsMigratedForWin81()) {
                LogHelper.Write("Migrate for Win8.1");
                ClearProfiles();
                EnableMigratedForWin81(true);
                SetBaseSystemDPI(currDPI.DPI);
            } else if (currDPI.DPI != GetBaseSystemDPI()) {
                    LogHelper.Write("System DPI is changed");
                    ClearProfiles();
                    SetBaseSystemDPI(currDPI.DPI);
            }

			// With fewer than two preset files loaded, any partial ones are dropped and the full
			// set is calculated and written again.
			if (! LoadProfile()) {
                LogHelper.Write("Make and Load Profile");
                _wmScenarios.Clear();
				MakeAndLoadProfile(CalculateProfiles());
			}
			if (_wmScenarios.Count < 2) {
				throw new Exception("cannot make default profile");
			}
			
			// Widens the custom range to reach the largest preset; for example, a Large preset at
			// 325 lifts the maximum from 300 to 325.
			foreach (var item in _wmScenarios) {
				if (item.Value.VirtualDPI.Scale > MaxTextScaleSize) {
					MaxTextScaleSize = item.Value.VirtualDPI.Scale;
				}
			}

            // Normal, which exists only when the system scale is not 100, is the base for mouse
            // speeds; otherwise Native is.
            if (_wmScenarios.ContainsKey(TextSizeType.Normal)) {
				BaseTextSizeKind= TextSizeType.Normal;
            } else if (_wmScenarios.ContainsKey(TextSizeType.Native)) {
			    BaseTextSizeKind = TextSizeType.Native;
			} else {
				throw new Exception("cannot make default profile");
			}

			if (progress != null) {
				progress.Report(50);
			}

			//calcurate custom scale scenario
			var custom = new WindowMetricsClass(TextSizeType.Custom);
			// Custom is added before the mouse-speed loop so it receives a speed too; until a
			// custom scale is chosen it holds a blank metrics object.
			_wmScenarios.Add(TextSizeType.Custom, custom);

			for (int scale = MinTextScaleSize; scale <= MaxTextScaleSize; scale += StepTextScaleSize) {
			    addCustomScale(scale);
			}
			// Preset scales that fall between steps, such as 160 or 195, are added to the custom
			// table as well; the Custom slot's own scale is checked too.
			foreach (var t in _wmScenarios.Keys) {
			    var scale = _wmScenarios[t].VirtualDPI.Scale;
			    if (! _wmScales.Keys.Contains(scale)) {
				    addCustomScale(scale);
                }
			}

			if (progress != null) {
				progress.Report(75);
			}

			foreach (TextSizeType k in _wmScenarios.Keys) {
				// Example: with the base at 150 and a default speed of 8, a preset at 200 gets
				// round(8*150/200) = 6 and one at 100 gets 12.
				_wmScenarios[k].MouseSpeed = calcMouseSpeed(_wmScenarios[BaseTextSizeKind].VirtualDPI, _wmScenarios[k].VirtualDPI);
			}

            // Without a saved selection file the base kind is selected when its virtual and real
            // DPI agree. Otherwise the entry matching the saved selection, or without the file the
            // running DPI, is selected.
            if (System.IO.File.Exists(_profilefullname) || _wmScenarios[BaseTextSizeKind].VirtualDPI.DPI!=_wmScenarios[BaseTextSizeKind].RealDPI.DPI) {
                findNowSetting();
            } else {
                SelectedKind= BaseTextSizeKind;
            }

			if(progress != null) {
				progress.Report(100);
			}
        }

		/// <summary>
		/// Builds one custom step, preferring the shipped definition for that scale and generating
		/// one otherwise; a shipped definition that fails to load aborts initialization. Adding a
		/// scale already in the table throws, and BaseTextSizeKind must already be set.
		/// </summary>
		private void addCustomScale(int scale) {
			var custom = new WindowMetricsClass(TextSizeType.Custom);
			var key = scale.ToString();
			
            if (_configs.Configs.ContainsKey(key)) {
                if(! custom.Load(_configs.Configs[key])) {
				    throw new Exception("Cannot Open Data " + key);
                }
			} else {
				custom.MakeCustomByScale(scale);
			}
			custom.MouseSpeed = calcMouseSpeed(_wmScenarios[BaseTextSizeKind].VirtualDPI, custom.VirtualDPI);
			_wmScales.Add(scale, custom);
		}

		private void findNowSetting() {
			// Reads the saved selection. If it cannot be loaded, the live system DPI, raised to at
			// least 96, is matched instead, with mouse adjustment assumed on.
			var cd = XMLSerializable<ConfigData>.LoadFromXMLFile(_profilefullname);
			
			int savecurrdpi;
			bool savemouse = true;
			{
                int currdpi, currvscale;
                NativeMethods.GetCurrentDPI(out currdpi, out currvscale);
                savecurrdpi = currdpi;
            }
			if (savecurrdpi < 96) {
				savecurrdpi = 96;
			}
			
			var savewm = new WindowMetricsClass();
			if (savewm.Load(cd)) {
				savecurrdpi = savewm.VirtualDPI.DPI;
				savemouse = savewm.IsAdjustMouseSpeed;
			}

            // Presets are matched only when mouse adjustment was saved on, since selecting a
            // preset forces it on; with adjustment off the selection has to become Custom.
            if (savemouse) {
                foreach (TextSizeType kind in _wmScenarios.Keys) {
                    if (_wmScenarios[kind].VirtualDPI.DPI == savecurrdpi) {
                        SelectedKind = kind;
                        return;
                    }
                }
            }

            //mouse speed is off , or found nothing in preset
			for (int scale = MinTextScaleSize; scale <= MaxTextScaleSize; scale += StepTextScaleSize) {
				if (_wmScales[scale].VirtualDPI.DPI == savecurrdpi) {
				    _wmScenarios[TextSizeType.Custom] = _wmScales[scale].Clone() as WindowMetricsClass;
					

					// The clone takes the saved mouse flag, and IsAdjustMouseSpeed is copied after
					// SelectedKind because choosing Custom does not reset it.
					_wmScenarios[TextSizeType.Custom].IsAdjustMouseSpeed = savemouse;
					SelectedKind = TextSizeType.Custom;
					IsAdjustMouseSpeed = _wmScenarios[TextSizeType.Custom].IsAdjustMouseSpeed;
					return;
				}
			}
			
			
		}

		internal int GetMouseSpeed() {
			int currSpeed = 0;
			// Reads the current pointer speed through SystemParametersInfo and throws if the call
			// reports failure.
			if (! NativeMethods.SystemParametersInfo(NativeMethods.SPI.SPI_GETMOUSESPEED, 0, ref currSpeed, 0)) {
				throw new Exception("Cannot get mouse speed");
			}
			return currSpeed;
		}

        /// <summary>
        /// Derives preset scales from the system scale. At 100% only Native and Large exist.
        /// Otherwise Normal holds the system scale (or a panel-based scale on high per-monitor
        /// systems), Native is 100%, and Small and Large sit around it.
        /// </summary>
        internal Dictionary<TextSizeType, DPIType> CalculateProfiles() {
			var dict = new Dictionary<TextSizeType, DPIType>();
			var currDPI = GetSystemDPI();
			var settingDPI = DPIType.ByScale(currDPI.Scale);

			var dotdpi = Solvimex.Display.Tools.DisplayTools.GetInternalPanelDPI();
			LogHelper.Write("Panel DPI is {0} system scale is {1}", dotdpi, currDPI.Scale);	
			// A panel DPI that is missing or not positive falls back to 120.
			if (dotdpi <= 0 ) {
				dotdpi = 120.0;
			}

		    var modified = false;
		    
            if (currDPI.Scale != 100) {
                if (IsSupportPerMonitorDPI && currDPI.Scale > 150) {
                    // Examples: panel DPI 270 gives 200; 250 gives 185.19, whose remainder 0.19
                    // rounds down to 185; 254 gives 188.15, whose remainder 3.15 rounds up to 190.
                    double rv = dotdpi/ 135 * 100;
					LogHelper.Write("Calculated Scale is {0}", rv);
                    if (rv%5 >=2.5) {
                        rv = rv -(rv%5) +5;
                    } else {
                        rv = rv -(rv%5);
                    }
					LogHelper.Write("Rounded Calculated Scale is {0}", rv);
                    
                    // The panel-based scale replaces the system scale only when it exceeds 150. In
                    // that case modified turns off the 25-step Small/Large rule below.
                    if(rv > 150) {
                        currDPI = DPIType.ByScale((int)rv);
                        modified = true;
                    }

                    dict.Add(TextSizeType.Normal, currDPI);
                } else {                        
                    dict.Add(TextSizeType.Normal, currDPI);
                }
                //DPI 100% in Display settings is 96DPI
                dict.Add(TextSizeType.Native, DPIType.ByScale(100));
            } else {
                dict.Add(TextSizeType.Native, DPIType.ByScale(100));
            }

			var selects = new Dictionary<TextSizeType, DPIType>();

			// Examples: unmodified 150 gives Small 125 and Large 175; 125 gives only Large 150;
			// 140 gives Small 125 and Large 160; at 100, Large is 125.
			if (currDPI.Scale > 100) {
			    if (currDPI.Scale%25 == 0 && ! modified) {
			        selects.Add(TextSizeType.Large, DPIType.ByScale(currDPI.Scale + 25));
			        if (currDPI.Scale >= 150) {
			            selects.Add(TextSizeType.Small, DPIType.ByScale(currDPI.Scale - 25));
			        }
			    } else {
			        selects.Add(TextSizeType.Small, DPIType.ByScale(currDPI.Scale - 15));
			        selects.Add(TextSizeType.Large, DPIType.ByScale(currDPI.Scale + 20));
			    }
			} else {
				selects.Add(TextSizeType.Large, DPIType.ByScale(currDPI.Scale + 25));
			}

			// Large never ends below the system setting's own scale; for example, a system at 200
			// with a panel-based 160 gives Large 180, which is raised to 200.
			if (selects.ContainsKey(TextSizeType.Large)) {
				if (selects[TextSizeType.Large].Scale < settingDPI.Scale) {
					selects[TextSizeType.Large] = settingDPI;
				}
			}

		    // Offsets in the machine registry can override the presets. A positive Large offset or
		    // a negative Small offset is added to the current scale and used only if the result is
		    // a multiple of 5 (and, for Small, above 100); for example, 150 with Small -30 gives
		    // 120.
		    var regDict = GetRegistrySettings();
            if (regDict != null && regDict.Count > 0) {
                if (regDict.ContainsKey(TextSizeType.Large)) {
                    if (regDict[TextSizeType.Large] > 0) {
                        var val = currDPI.Scale + regDict[TextSizeType.Large];
                        if (val%5 == 0) {
                            selects[TextSizeType.Large] = DPIType.ByScale(val);
                        }
                    }
                }
                if (regDict.ContainsKey(TextSizeType.Small)) {
                    if (regDict[TextSizeType.Small] < 0) {
                        var val = currDPI.Scale + regDict[TextSizeType.Small];
                        if (val > 100 && val%5 == 0) {
                            selects[TextSizeType.Small] = DPIType.ByScale(val);
                        }

                    }
                }
                
            }

			// dict.Add throws on a duplicate kind, but selects only ever holds Small and Large.
			foreach (TextSizeType k in selects.Keys) {
				dict.Add(k,selects[k]);
			}

			return dict;
		}

		/// <summary>
		/// Loads whichever preset files exist, and throws for a file that exists but fails to load.
		/// Fewer than two loaded counts as no profile, and the caller then clears the presets
		/// before rebuilding.
		/// </summary>
		internal bool LoadProfile() {
			foreach (TextSizeType kind in new TextSizeType[] { TextSizeType.Large, TextSizeType.Normal, TextSizeType.Small,TextSizeType.Native }) {
				var fn = string.Format("{0}{1}.xml", _profiledirname, kind.ToString());
				if (File.Exists(fn)) {
					var wm = new WindowMetricsClass(kind);
					if (! wm.LoadXML(fn)) {
						throw new Exception("Cannot Open "+ fn);
					}
					_wmScenarios.Add(kind,wm);
				}
			}
			return (_wmScenarios.Count >1);
		}

        /// <summary>
        /// Deletes the preset files and the saved selection, so initialization rebuilds the presets
        /// and falls back to selecting the base kind.
        /// </summary>
        internal void ClearProfiles() {
            foreach (TextSizeType kind in new TextSizeType[] { TextSizeType.Large, TextSizeType.Normal, TextSizeType.Small, TextSizeType.Native }) {
                var fn = string.Format("{0}{1}.xml", _profiledirname, kind.ToString());
                if (File.Exists(fn)) {
                    File.Delete(fn);
                }
            }
            if (File.Exists(_profilefullname)) {
                File.Delete(_profilefullname);
            }
        }

		/// <summary>
		/// Writes one &lt;kind&gt;.xml per calculated preset and adds it to the presets; the
		/// presets must be empty first, because adding an existing kind throws.
		/// </summary>
		internal void MakeAndLoadProfile(Dictionary<TextSizeType, DPIType> dict) {
			
			var dirname = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			var profile = string.Format("{0}TextScale\\", ProfileClass.ProfileFolderName);
			if (! Directory.Exists(profile)) {
				Directory.CreateDirectory(profile);
			}

			foreach (TextSizeType kind in dict.Keys) {
				var wm = new WindowMetricsClass(kind);
				ConfigData cfg = null;
				var fn = string.Format("{0}{1}.xml", profile ,kind.ToString());
				
				// Shipped definitions are looked up by scale as text, so a scale of 150 uses the
				// key "150".
				if (_configs.Configs.ContainsKey(dict[kind].Scale.ToString())) {
					cfg = _configs.Configs[dict[kind].Scale.ToString()];
                    wm.Load(cfg);
				} else {
					// With no shipped definition, the metrics are generated and the file stores
					// only the DPI, as one row named DPI in a data set named OS.DPI.
					wm.MakeCustomByScale(dict[kind].Scale);
				    cfg = new ConfigData();
				    var ds = new DataSet("OS.DPI");
				    var dt = ConfigData.MakePluginTable("DPI");
				    var dr = dt.NewRow();
				    dr["Name"] = "DPI";
				    dr["Value"] = dict[kind].DPI.ToString();
				    dt.Rows.Add(dr);
				    ds.Tables.Add(dt);
				    cfg.Plugins.Add(ds.DataSetName,ds);
				}
				cfg.SaveToXMLFile(fn);
				_wmScenarios.Add(kind, wm);
			}
		}

		internal DPIType GetSystemDPI() {
			using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Hardware Profiles\\Current\\Software\\Fonts", false)) {
				// LogPixels defaults to 96 when the value is absent, and the DPIType is built from
				// that DPI.
				return new DPIType((int) key.GetValue("LogPixels", 96));
			}
		}

		internal int calcMouseSpeed(DPIType defDPI,DPIType targDPI) {
			// Scales the default speed by base scale over target scale and rounds halves away from
			// zero: 8*100/125 = 6.4 gives 6, and 8*150/175 = 6.86 gives 7.
			return (int)Math.Round(this._defaultMouseSpeed * defDPI.Scale/targDPI.Scale,MidpointRounding.AwayFromZero);
		}

		internal Dictionary<TextSizeType, int> GetRegistrySettings() {
			// Returns null when the key is absent. Each text-size kind is read by name, and values
			// that are not strings, are empty or do not parse as integers are skipped, with parse
			// failures logged.
			using (var key= Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Solvimex\\DisplayUtility\\Plugins\\TextScale", false)) {
				if (key == null) {
					return null;
				}

				var dict = new Dictionary<TextSizeType, int>();
				foreach (TextSizeType val in Enum.GetValues(typeof(TextSizeType))) {
                    var data = key.GetValue(val.ToString());
				    if (data != null) {
                        var sdata = data as string;
                        if (! string.IsNullOrEmpty(sdata)) {
                            try {
                                dict.Add(val, int.Parse(sdata));
                            } catch (Exception e) {
                                LogHelper.WriteException(e);
                            }
                        }
				    }
				}

				return dict;
				
			}
		}

		internal bool IsMigratedForWin81() {
			try {
				// Only an integer value of 1 counts as migrated; read errors are logged and
				// treated as not migrated.
				using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Solvimex\\DisplayUtility\\Solvimex.Display.TextScale", false)) {
					if (key == null) {
						return false;
					}
					var r = key.GetValue("IsMigratedForWin81") as int?;
					if (r.HasValue && r.Value == 1) {
						return true;
					}
				}
			} catch (Exception e) {
				LogHelper.Write(e.Message);
			}
			return false;
		}

        internal void EnableMigratedForWin81(bool val) {
			try {
				// Creates the per-user key if needed and stores 1 or 0; failures are logged, not
				// thrown.
				using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Solvimex\\DisplayUtility\\Solvimex.Display.TextScale")) {
					if (key == null) {
						return;
					}
					key.SetValue("IsMigratedForWin81", val?1:0);
				}
			} catch (Exception e) {
				LogHelper.Write(e.Message);
			}
		}

		internal int GetBaseSystemDPI() {
			try {
				// 0 means no base DPI is stored, so on a first run it differs from the system DPI
				// and the presets are rebuilt.
				using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Solvimex\\DisplayUtility\\Solvimex.Display.TextScale", false)) {
					if (key == null) {
						return 0;
					}
					var r = key.GetValue("BaseSystemDPI") as int?;
					if (r.HasValue) {
                        return r.Value;
                    }
				}
			} catch (Exception e) {
				LogHelper.Write(e.Message);
			}
			return 0;
		}

		internal void SetBaseSystemDPI(int val) {
			try {
				using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Solvimex\\DisplayUtility\\Solvimex.Display.TextScale")) {
					if (key == null) {
						return;
					}
					key.SetValue("BaseSystemDPI", val);
                    // Flush writes the value to the registry at once instead of waiting for the
                    // key to close.
                    key.Flush();
				}
			} catch (Exception e) {
				LogHelper.Write(e.Message);
			}
		}

        public WindowMetricsClass GetItem(TextSizeType kind) {

            // Unlike SelectedItem, this returns null for a kind with no entry.
            if (_wmScenarios.ContainsKey(kind)) {
                return _wmScenarios[kind];
            }
            return null;
        }

        public void SelectKind(TextSizeType kind, bool isAdjustMouseSpeed) {
            // Sets the kind directly, skipping the setter's rule that a preset turns mouse
            // adjustment on.
            _selectedKind = kind;
            IsAdjustMouseSpeed= isAdjustMouseSpeed;
            OnPropertyChanged("SelectedKind");
        }

        public void SelectKind(TextSizeType kind) {
            _selectedKind = kind;
            OnPropertyChanged("SelectedKind");
        }


        public void MakeCustomScenario(int baseval) {
            // Copies a stepped entry into the Custom slot; a scale not in the table leaves Custom
            // as it was.
            if (_wmScales.ContainsKey(baseval)) {
                _wmScenarios[TextSizeType.Custom] = _wmScales[baseval].Clone() as WindowMetricsClass;
            }
        }

        public double GetContentsFontSize(TextSizeType kind) {
            if (_wmScenarios.ContainsKey(kind)) {
                return _wmScenarios[kind].ContentsFontSize;
            } else {
                // 11 is the fallback font size for a kind with no entry.
                return 11;
            }
        }

        public virtual ConfigData GetConfigData() {
            // Per-display mode has no settings file to hand out, so null is returned.
            if (!IsScaleAllDisplay) {
                return null;
            }

            return new Solvimex.Utility.Configuration.ConfigData {
                SourceUri= string.Format("file://{0}TextScale/TextScaleSettings.xml", ProfileClass.ProfileFolderUriWithEnv)
            };
        }

        public void ResetToDefault() {
            // Per-monitor systems reset to per-display scaling; other systems reset to the base
            // preset, which also turns mouse adjustment on.
            if (IsSupportPerMonitorDPI) {
                IsScaleAllDisplay = false;
            } else {
                SelectedKind = BaseTextSizeKind;
            }
        }

        public void SyncOldToSelected() {
            // Makes the current selection the baseline, so IsModified reports false until
            // something changes.
            _oldsettings = new TextScaleSettingItem(
                        SelectedItem.VirtualDPI.Scale,
                        SelectedItem.VirtualDPI.Scale,
                        IsAdjustMouseSpeed,
                        IsScaleAllDisplay);
        }


        /// <summary>
        /// Applies the selection and returns the stages that ran, adding Stage1 when the
        /// shared/per-display switch changed; RequireStage keeps what the data required.
        /// </summary>
        public ApplyStage CommitSettings() {
			var stage = ApplyStage.None;
			var isSystemDPIChanged = false;

			if (IsSupportPerMonitorDPI) {
			    if (Utility.Configuration.OS.ConfigurationDPI.GetEnableWin8DpiScaling() != IsScaleAllDisplay) {
			    	Utility.Configuration.OS.ConfigurationDPI.EnableWin8DpiScaling(IsScaleAllDisplay);
			    	isSystemDPIChanged = true;
                }
                // In per-display mode the mouse speed is reset and Stage1 is returned, without
                // applying or saving any scale.
                if (!IsScaleAllDisplay) {
                    Utility.Configuration.OS.ConfigurationMouse.ResetMouseSpeed();
                    var dt = new ConfigData();
                    RequireStage = ApplyStage.Stage1;
                    return ApplyStage.Stage1;
                }
                
				var currDPI = Utility.Configuration.OS.ConfigurationDPI.GetDPIorNull();
				// When the OS reports no stored DPI value, the live DPI is written in its place
				// before applying.
				if (! currDPI.HasValue) {
                    int tmpd, tmpv;
                    NativeMethods.GetCurrentDPI(out tmpd, out tmpv);
					Utility.Configuration.OS.ConfigurationDPI.SetDPI(tmpd);
				}
			}

			var conf = new ConfigData();
			// The mouse flag is set on a clone, so the stored preset itself is left unchanged.
			var instance = SelectedItem.Clone() as WindowMetricsClass;
            instance.IsAdjustMouseSpeed = IsAdjustMouseSpeed;

			foreach(var dataset in instance.GetDataSet()) {
				conf.Plugins.Add(dataset.DataSetName,dataset);
			}

			{
				var s = new TextScaleSettings();
				// GetRequireStage decides from the data which stages apply; Stage1 runs before
				// Stage2 when both bits are set.
				RequireStage = s.GetRequireStage(conf);
				
				if ((RequireStage & ApplyStage.Stage1) == ApplyStage.Stage1) {
					s.DoConf(conf, ApplyStage.Stage1);
					stage |= ApplyStage.Stage1;
				}
				
				if ((RequireStage & ApplyStage.Stage2) == ApplyStage.Stage2) {
					s.DoConf(conf, ApplyStage.Stage2);
					stage |= ApplyStage.Stage2;
				}

                if ((RequireStage & ApplyStage.Stage3) == ApplyStage.Stage3) {
					s.DoConf(conf, ApplyStage.Stage3);
					stage |= ApplyStage.Stage3;
				}
            }

			// The applied data is saved as the current selection, which the next initialization
			// reads in findNowSetting.
			conf.SaveToXMLFile(_profilefullname);

            // Stage1 is reported after saving whenever the scaling switch changed, even if the
            // data alone did not require it.
            if (isSystemDPIChanged) {
                RequireStage |= ApplyStage.Stage1;
                stage |= ApplyStage.Stage1;
			}
			return stage;
		}
	}
}
