/*
 * Tests the text-scale model against a simulated display environment held in a state file and the
 * registry. Setup rewrites the state file's dpi line, empties the page's registry keys and profile
 * folder, and can mark the OS as version 6.3; each test in this class calls it first, so no
 * setting carries over. Initialize builds a fresh TextScaleModel and waits until it is ready. The
 * tests then drive the model as its view models would, commit, and read the results back through
 * DesktopValue (registry) and Stub (state-file lines). Other tests exercise WindowMetricsClass,
 * TextScaleSettings and the shipped scales.xml directly.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Solvimex.Display.TextScale;
using Solvimex.Display.TextScale.Model;
using Solvimex.Display.TextScale.Modules;
using Solvimex.Utility.Configuration;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The Text scale page (011) through TextScaleModel as its view models drive it, on the stand-in's system
    /// parameters (stubs/winapi: session DPI, mouse speed, non-client metrics in the state file) and Mono's registry.
    /// </summary>
    public class TextScaleTests
    {
        const string Desktop = @"Control Panel\Desktop";
        const string SystemFonts = @"SYSTEM\CurrentControlSet\Hardware Profiles\Current\Software\Fonts";
        const string WindowsVersion = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// A fresh stand-in whose session runs at <paramref name="dpi"/>, the system font DPI set to the same, the
        /// page's registry keys and profile folder emptied; Windows 8.1 (per-monitor DPI) when asked.
        /// </summary>
        static void Setup(int dpi = 96, bool perMonitor = false)
        {
            string data = TestEnvironment.Displays();
            int session, scale;
            Solvimex.Utility.Misc.NativeMethods.GetCurrentDPI(out session, out scale);
            // Only the line starting with "dpi " is replaced and every other line is kept, so
            // Setup(144) leaves the session at 150 % (144 / 96).
            File.WriteAllLines(data + ".state", File.ReadAllLines(data + ".state")
                .Select(l => l.StartsWith("dpi ") ? "dpi " + dpi : l));
            // Passing false makes each delete a no-op when the key is already missing, so Setup
            // also works on a first run.
            Registry.CurrentUser.DeleteSubKeyTree(Desktop, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Solvimex\DisplayUtility", false);
            Registry.LocalMachine.DeleteSubKeyTree(WindowsVersion, false);
            using (var key = Registry.LocalMachine.CreateSubKey(SystemFonts))
            {
                // The system font DPI is set to the session DPI, so the two start in agreement.
                key.SetValue("LogPixels", dpi);
            }
            if (perMonitor)
            {
                using (var key = Registry.LocalMachine.CreateSubKey(WindowsVersion))
                {
                    // Only set when perMonitor is true, so the other tests see no CurrentVersion
                    // value at all.
                    key.SetValue("CurrentVersion", "6.3");
                }
            }
            if (Directory.Exists(ProfileClass.ProfileFolderName))
            {
                // Removes any selection a previous test saved, which
                // SavedSelection_IsReadBackByTheNextInitialization would otherwise pick up.
                Directory.Delete(ProfileClass.ProfileFolderName, true);
            }
        }

        static async Task<TextScaleModel> Initialize()
        {
            // A fresh instance on every call, so a second Initialize rereads registry and profile
            // rather than reusing the earlier model's state.
            var model = TextScaleModel.ResetInstance();
            await model.InitalizeAsync();
            Assert.True(model.IsReady);
            // A null error text for IsReady means the model reported no problem while
            // initializing.
            Assert.Null(((IDataErrorInfo)model)["IsReady"]);
            return model;
        }

        /// <summary>The fields of the stand-in's state line that starts with <paramref name="name"/>.</summary>
        static string[] Stub(string name)
        {
            string state = Environment.GetEnvironmentVariable("SOLVIMEX_DISPLAY_STUB") + ".state";
            // Field 0 is the line's name and the values follow, so callers index from 1; First
            // throws if the state file has no such line.
            return File.ReadAllLines(state).Select(l => l.Split(' ')).First(f => f[0] == name);
        }

        static object DesktopValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Desktop))
            {
                // Returns null rather than throwing when Setup's delete left no Desktop key.
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>DetailPageViewModel.GotoCustomize: the custom scale from the slider, mouse adjustment off.</summary>
        static void Customize(TextScaleModel model, int scale)
        {
            // The custom scenario must exist before SelectKind picks Custom, or there would be
            // nothing at 175 % to select.
            model.MakeCustomScenario(scale);
            model.IsAdjustMouseSpeed = false;
            model.SelectKind(TextSizeType.Custom, false);
        }

        [Fact]
        public async Task CommitPreset_WritesDpiMetricsAndMouseSpeed_AndAsksForLogoff()
        {
            Setup();
            var model = await Initialize();
            Assert.Equal(new[] { TextSizeType.Native, TextSizeType.Large, TextSizeType.Custom }, model.ScenarioList.Keys.ToArray());
            Assert.Equal(TextSizeType.Native, model.SelectedKind);
            Assert.False(model.IsModified);

            model.SelectedKind = TextSizeType.Large;
            Assert.True(model.IsModified);
            Assert.True(model.IsAdjustMouseSpeed);
            ApplyStage stage = model.CommitSettings();

            // The masks check that each flag is set without requiring that no other flag is.
            Assert.Equal(ApplyStage.Session, stage & ApplyStage.Session);
            Assert.Equal(ApplyStage.Stage3, stage & ApplyStage.Stage3);
            // 120 is 96 × 1.25, the DPI for the Large preset at a 96 DPI session.
            Assert.Equal(120, DesktopValue("LogPixels"));
            // border, scroll w/h, caption w/h, small caption w/h, menu w/h, padded border at 125 %
            Assert.Equal("1 21 21 28 28 22 22 24 24 5", string.Join(" ", Stub("metrics").Skip(1)));
            Assert.Equal("-15", Stub("font")[2]);
            // round(8 x 100 / 125)
            Assert.Equal("6", Stub("mousespeed")[1]);
        }

        [Fact]
        public async Task CommitCustomScale_WritesItsDpi_AndLeavesTheMouse()
        {
            Setup();
            var model = await Initialize();

            Customize(model, 175);
            Assert.Equal(175, model.SelectedItem.VirtualDPI.Scale);
            model.CommitSettings();

            // 168 is 96 × 1.75, so the custom scale reaches the registry in DPI rather than as a
            // percentage.
            Assert.Equal(168, DesktopValue("LogPixels"));
            // Field 5 is the caption height in the order given at the first metrics check, and 39
            // matches the custom-scale metrics test.
            Assert.Equal("39", Stub("metrics")[5]);
            // Custom turned mouse adjustment off, so the speed stays at the value the state file
            // holds.
            Assert.Equal("10", Stub("mousespeed")[1]);
        }

        [Fact]
        public async Task ScaleAllDisplaysSwitchedOff_ResetsMouse_AndAsksForLogoff()
        {
            Setup(perMonitor: true);
            using (var key = Registry.CurrentUser.CreateSubKey(Desktop))
            {
                key.SetValue("Win8DpiScaling", 1);
            }
            // Starting from 6 makes the reset to 10 on commit visible.
            Solvimex.Utility.Configuration.OS.ConfigurationMouse.SetMouseSpeed(6);
            var model = await Initialize();
            Assert.True(model.IsSupportPerMonitorDPI);
            Assert.True(model.IsScaleAllDisplay);

            model.IsScaleAllDisplay = false;
            Assert.True(model.IsModified);
            // Only Stage1 is returned here, unlike the preset commit, which also carries Session
            // and Stage3.
            Assert.Equal(ApplyStage.Stage1, model.CommitSettings());

            Assert.Equal(0, DesktopValue("Win8DpiScaling"));
            Assert.Equal("10", Stub("mousespeed")[1]);
            // After switching scaling off, the model holds no configuration to save.
            Assert.Null(model.GetConfigData());
        }

        [Fact]
        public async Task SavedSelection_IsReadBackByTheNextInitialization()
        {
            Setup();
            var model = await Initialize();
            Customize(model, 175);
            model.CommitSettings();

            // Setup is not called again, so this initialization finds the profile the commit just
            // wrote.
            model = await Initialize();

            Assert.Equal(TextSizeType.Custom, model.SelectedKind);
            Assert.Equal(175, model.SelectedItem.VirtualDPI.Scale);
            Assert.False(model.IsAdjustMouseSpeed);
        }

        [Fact]
        public async Task Presets_AtSystemScale150_SitAroundIt_WithMouseSpeedsFromNormal()
        {
            Setup(144);
            var model = await Initialize();

            Assert.Equal(TextSizeType.Normal, model.BaseTextSizeKind);
            Assert.Equal(TextSizeType.Normal, model.SelectedKind);
            Assert.Equal(new[] { 100, 150, 125, 175 },
                new[] { TextSizeType.Native, TextSizeType.Normal, TextSizeType.Small, TextSizeType.Large }.Select(k => model.GetItem(k).VirtualDPI.Scale));
            // Each speed is 8 × 150 / preset scale, rounded: Native 12, Small 9.6 → 10, Large 6.86
            // → 7.
            Assert.Equal(new[] { 12, 8, 10, 7 },
                new[] { TextSizeType.Native, TextSizeType.Normal, TextSizeType.Small, TextSizeType.Large }.Select(k => model.GetItem(k).MouseSpeed));
        }

        [Fact]
        public async Task AStartWithoutASavedSelection_SelectsTheRunningScale_WhenTheBaseIsPanelBased()
        {
            Setup(192, perMonitor: true);
            using (var key = Registry.CurrentUser.CreateSubKey(Desktop))
            {
                key.SetValue("Win8DpiScaling", 1);
            }
            // The panel's EDID size 23 x 12 cm: 1920x1080 on 10.2 inches is 216 DPI, a panel-based Normal of 160 %.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\DISPLAY\SHP14BA\4&1F7A2C3B&0&UID8388688\Device Parameters", true))
            {
                var edid = (byte[])key.GetValue("EDID");
                edid[21] = 23;
                edid[22] = 12;
                key.SetValue("EDID", edid, RegistryValueKind.Binary);
            }
            var model = await Initialize();

            // The presets now sit around the panel's 160 % rather than the session's 200 %, and
            // Large lands on 200.
            Assert.Equal(new[] { 160, 145, 200 },
                new[] { TextSizeType.Normal, TextSizeType.Small, TextSizeType.Large }.Select(k => model.GetItem(k).VirtualDPI.Scale));
            // With no saved selection, the preset that matches the running 200 % session is
            // chosen, so nothing counts as modified.
            Assert.Equal(TextSizeType.Large, model.SelectedKind);
            Assert.False(model.IsModified);
        }

        [Fact]
        public void RequireStage_LogoffOnlyForAnotherDpi_MouseOnlyWhenAdjusted()
        {
            Setup();
            var settings = new TextScaleSettings();
            Func<int, bool, ConfigData> data = (scale, adjust) =>
            {
                var wm = new WindowMetricsClass();
                wm.MakeCustomByScale(scale);
                wm.IsAdjustMouseSpeed = adjust;
                var cd = new ConfigData();
                // Each data set goes in under its own name, forming the same shape of ConfigData
                // that a commit saves.
                foreach (var ds in wm.GetDataSet())
                {
                    cd.Plugins.Add(ds.DataSetName, ds);
                }
                return cd;
            };

            // With the system still at 96 DPI, a 125 % configuration that also adjusts the mouse
            // needs all three stages.
            Assert.Equal(ApplyStage.Stage1 | ApplyStage.Stage2 | ApplyStage.Stage3, settings.GetRequireStage(data(125, true)));
            Solvimex.Utility.Configuration.OS.ConfigurationDPI.SetDPI(120);
            // Once the system is at 120 DPI, the same scale without mouse adjustment needs only
            // Stage2.
            Assert.Equal(ApplyStage.Stage2, settings.GetRequireStage(data(125, false)));
            Assert.Equal(ApplyStage.None, settings.GetRequireStage(new ConfigData()));
        }

        /// <summary>On Windows the model reads every entry of the shipped scales.xml; one that fails stops the page.</summary>
        [Fact]
        public void ShippedScales_EachEntryLoadsAtItsScale()
        {
            Setup();
            var scales = ConfigDataContainer.LoadFromXMLFile(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "profile", "TextScale", "scales.xml"));

            // Each key is the entry's scale written as a number, which the loop compares with the
            // loaded VirtualDPI.
            Assert.Equal(9, scales.Configs.Count);
            foreach (var item in scales.Configs)
            {
                var wm = new WindowMetricsClass(TextSizeType.Custom);
                Assert.True(wm.Load(item.Value));
                Assert.Equal(int.Parse(item.Key), wm.VirtualDPI.Scale);
            }
        }

        [Fact]
        public void CustomScale_ScalesTheMetrics_AndDpiOnlyDataGetsTheSame()
        {
            Setup();
            // Reads the Value column of the first table of the OS.WindowMetrics data set in row
            // order, giving the sequence listed below.
            Func<WindowMetricsClass, string> metrics = wm => string.Join(" ", wm.GetDataSet()
                .First(ds => ds.DataSetName == "OS.WindowMetrics").Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r["Value"]));
            var made = new WindowMetricsClass(TextSizeType.Custom);
            made.MakeCustomByScale(175);
            Assert.Equal(168, made.VirtualDPI.DPI);
            // border, scroll w/h, caption w/h, menu w/h, padded border, caption/menu/message font heights
            Assert.Equal("2 30 30 39 39 33 33 7 -21 -21 -21", metrics(made));

            var cd = new ConfigData();
            // Only the first data set goes in, under the name OS.DPI, so loading has to rebuild
            // every metric from the DPI alone.
            cd.Plugins.Add("OS.DPI", made.GetDataSet().First());
            var loaded = new WindowMetricsClass();
            Assert.True(loaded.Load(cd));
            Assert.Equal(metrics(made), metrics(loaded));

            var clone = (WindowMetricsClass)made.Clone();
            // Rescaling the clone must leave the original's DPI and metrics untouched, which the
            // next two assertions check.
            clone.MakeCustomByScale(100);
            Assert.Equal(168, made.VirtualDPI.DPI);
            Assert.Equal("2 30 30 39 39 33 33 7 -21 -21 -21", metrics(made));
        }
    }
}
