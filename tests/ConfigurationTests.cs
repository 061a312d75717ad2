/*
 * Drives the Configuration page's view model and model singletons against monitor setups that
 * TestEnvironment writes, then checks the edited layout, the listed monitors and what was applied.
 * The constructor rebuilds the environment and makes the model reread it before every test,
 * because both singletons keep their state from one test to the next. Layout() renders the model's
 * edited paths and Applied() renders what TestEnvironment reports as applied. Both sort by target,
 * so the strings compare the same whatever order the paths come in. Check and Screen look up a
 * target's checkbox entry and its screen item in the view model.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Solvimex.Display;
using Solvimex.Display.Configuration.Model;
using Solvimex.Display.Configuration.ViewModel;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The Configuration page (006) as its view model drives ConfigurationModel: the program's own singletons
    /// (DisplayItemViewModel.Instance over ConfigurationModel.Instance), on the display API stand-in's internal panel
    /// (target 4352, 1920x1080) and HDMI monitor (target 4354, "XYZ 27Q", 2560x1440), starting in internal-only mode.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// Target ids of the internal panel and the HDMI monitor in the default environment.
        /// </summary>
        const uint Panel = 4352, Hdmi = 4354;

        /// <summary>
        /// xUnit makes a new test-class instance for each test, but these fields always point at
        /// the same two singletons, so state carries over unless the constructor resets it.
        /// </summary>
        readonly ConfigurationModel _model = ConfigurationModel.Instance;
        readonly DisplayItemViewModel _vm = DisplayItemViewModel.Instance;

        /// <summary>
        /// The order matters: the environment is written first, then IsCommiting is cleared, then
        /// UpdateDisplaySettings rereads the fresh environment into the singleton that an earlier
        /// test may have changed.
        /// </summary>
        public ConfigurationTests()
        {
            TestEnvironment.Displays();
            _model.IsCommiting = false;
            _model.UpdateDisplaySettings();
        }

        /// <summary>The edited layout: "target:source@x,y WxH" per path, by target.</summary>
        string Layout()
        {
            // The source id is part of each entry, so Clone (both paths on source 0) and Extend
            // (sources 0 and 1) give different strings for the same positions, e.g. "4352:0@0,0
            // 1920x1080 4354:1@1920,0 2560x1440".
            return string.Join(" ", _model.NowDisplaySettings.OrderBy(p => p.TargetID).Select(p => string.Format("{0}:{1}@{2},{3} {4}x{5}",
                p.TargetID, p.SourceID, p.SourceMode.Position.X, p.SourceMode.Position.Y, p.SourceMode.Width, p.SourceMode.Height)));
        }

        /// <summary>
        /// Leaves out source ids and shows only where each target landed, e.g. "4352@0,0
        /// 1920x1080".
        /// </summary>
        static string Applied()
        {
            return string.Join(" ", TestEnvironment.Applied().OrderBy(p => p.TargetId).Select(p => string.Format("{0}@{1},{2} {3}x{4}",
                p.TargetId, p.X, p.Y, p.Width, p.Height)));
        }

        /// <summary>
        /// Single throws when the target is missing or listed twice, so a test that asks for an
        /// unlisted monitor fails with an exception rather than a false assertion.
        /// </summary>
        DisplayViewType Check(uint target)
        {
            return _vm.AvailableDisplays.Single(d => d.Value.TargetID == target);
        }

        /// <summary>
        /// In Clone one screen item holds both paths, so Screen(Panel) and Screen(Hdmi) would
        /// return the same item.
        /// </summary>
        DisplayItemViewType Screen(uint target)
        {
            return _vm.NowDisplaySettings.Single(i => i.Values.Any(p => p.TargetID == target));
        }

        [Fact]
        public void ConnectedDisplays_AreListedWithTheirNamesAndModes_OnlyThePanelInUse()
        {
            // The HDMI monitor is listed before the panel; the panel's name comes from the
            // resources, not from its EDID.
            Assert.Equal(new[] { "XYZ 27Q", Display.Configuration.Properties.Resources.Dev_InernalLCD },
                _vm.AvailableDisplays.Select(d => d.DisplayName));
            // Each available path reports its active target size, in the same order as the names
            // above.
            Assert.Equal(new[] { "2560x1440", "1920x1080" }, _model.AvailableDisplaySettings.Select(p =>
                p.TargetMode.ActiveSize.X + "x" + p.TargetMode.ActiveSize.Y));
            // At the start only the panel is ticked, and the topology is Single.
            Assert.False(Check(Hdmi).IsEnabled);
            Assert.True(Check(Panel).IsEnabled);
            Assert.Equal(Topology.Single, _vm.SelectedTopology);
            Assert.True(_vm.IsAvailableMultiDisplays);
        }

        [Fact]
        public void TheHostsEntry_HandsOutThePage_WhoseApplyWaitsForAChangedLayout()
        {
            // The host's entry object hands out the page singleton itself, not a new page.
            var page = new ConfigurationViewModelInstance().Instance;

            Assert.Same(ConfigurationViewModel.Instance, page);
            Assert.Equal("Solvimex.Display.Configuration", page.NameSpace + "." + page.Name);
            // Commit stays disabled until the edited layout differs from the current one;
            // switching to Extend is enough to enable it.
            Assert.False(page.CommitCommand.CanExecute());
            _vm.SelectedTopology = Topology.Extend;
            Assert.True(page.CommitCommand.CanExecute());
        }

        [Fact]
        public void ForceShow_MakesThePageSupported_WithoutTheBIOS()
        {
            // Writing under HKLM needs administrator rights, so this test can only pass in an
            // elevated process.
            const string key = @"Software\SOLVIMEX\DisplayUtility\Plugins\Solvimex.Display.Configuration";
            try
            {
                using (var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
                {
                    k.SetValue("ForceShow", 1);
                }
                // The model decides once, in its constructor; the program's own instance was made without the value.
                var model = (ConfigurationModel)System.Activator.CreateInstance(typeof(ConfigurationModel), true);
                Assert.True(model.IsWorkOnThisSystem);
            }
            finally
            {
                // With false, DeleteSubKeyTree does not throw if the key is already gone; the
                // value is removed so later tests see the model decide without it.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void ShowingThePageAgain_RereadsTheListOnlyIfTheMonitorsChanged()
        {
            // The system lists the monitors in another order than by target id; the same set is no change.
            string data = System.Environment.GetEnvironmentVariable("SOLVIMEX_DISPLAY_STUB");
            // Only the HDMI block's "target" line gets the new id; its other lines stay as they
            // were.
            File.WriteAllLines(data, File.ReadAllLines(data).Select(l => l.StartsWith("target 4354") ? l.Replace("4354", "4351") : l));
            // The model is made to hold the renamed set first, so the next check compares that set
            // against an unchanged system.
            _model.UpdateDisplaySettings();
            var before = _model.AvailableDisplaySettings;
            _vm.RaiseEventIfUpdated();
            // Assert.Same checks object identity: the list object is kept, not just an equal copy.
            Assert.Same(before, _model.AvailableDisplaySettings);

            TestEnvironment.Displays(hdmiConnected: false);
            // After an unplug, the same call does reread, and the view model's list drops the HDMI
            // monitor.
            _vm.RaiseEventIfUpdated();
            Assert.Equal(new[] { Panel }, _vm.AvailableDisplays.Select(d => d.Value.TargetID));
        }

        [Fact]
        public void AnUnpluggedMonitor_LeavesTheListAfterTheDeviceChangesSettle()
        {
            TestEnvironment.Displays(hdmiConnected: false);
            _model.UpdateConnectedDisplayDevices();
            // Right after the device change, the unplugged monitor is still listed.
            Assert.Equal(2, _vm.AvailableDisplays.Count);

            // The model's timer ticks on the dispatcher of the thread that created it: the tests' thread.
            var frame = new DispatcherFrame();
            // The six-second wait must outlast the model's own timer so that its tick runs first.
            var wait = new DispatcherTimer { Interval = System.TimeSpan.FromSeconds(6) };
            wait.Tick += (s, e) => { wait.Stop(); frame.Continue = false; };
            wait.Start();
            // PushFrame runs a nested dispatcher loop until the wait's tick sets Continue to
            // false, and the model's timer can fire inside that loop.
            Dispatcher.PushFrame(frame);

            Assert.Equal(new[] { Panel }, _vm.AvailableDisplays.Select(d => d.Value.TargetID));
        }

        [Fact]
        public void MonitorsOfOneName_AreNumbered()
        {
            string data = System.Environment.GetEnvironmentVariable("SOLVIMEX_DISPLAY_STUB");
            string[] lines = File.ReadAllLines(data);
            // Collects every edid line from the HDMI block onward.
            string[] hdmiEdid = lines.SkipWhile(l => !l.StartsWith("target 4354")).Where(l => l.StartsWith("edid ")).ToArray();
            // Strips all edid lines and puts the HDMI monitor's EDID after each pnp line, so both
            // monitors report the same name.
            File.WriteAllLines(data, lines.Where(l => !l.StartsWith("edid ")).SelectMany(l => l.StartsWith("pnp ") ? new[] { l }.Concat(hdmiEdid) : new[] { l }));
            _model.UpdateDisplaySettings();

            // The two monitors now share a name, and each gets a numbered suffix in list order:
            // HDMI first as (1), the panel as (2).
            Assert.Equal(new[] { "XYZ 27Q (1)", "XYZ 27Q (2)" }, _model.AvailableDisplaySettings.Select(p => p.TargetDevice.MonitorFriendlyDeviceName));
            // The panel is the only monitor in use, so it is the current layout's single path and
            // carries the (2).
            Assert.Equal("XYZ 27Q (2)", _model.CurrentDisplaySettings.Single().TargetDevice.MonitorFriendlyDeviceName);
            Assert.Equal("XYZ 27Q (1)", Check(Hdmi).DisplayName);
        }

        [Fact]
        public void AStartWithOnlyAnExternalDisplayOn_ShowsThatDisplayAsTheSingleLayout_Unmodified()
        {
            // A DP monitor (target 4353) ahead of the HDMI one: the first external monitor, which "external" turns on.
            string data = TestEnvironment.Displays("external");
            string[] lines = File.ReadAllLines(data);
            // Inserts a DP block, ended by an empty line, just before the HDMI block, so the DP
            // monitor becomes the first external monitor.
            File.WriteAllLines(data, lines.TakeWhile(l => !l.StartsWith("target 4354"))
                .Concat(new[] { "target 4353 dp external connected", "pnp ABC1900 5&1C3D5E7F&0&UID4353", "mode 1920 1200 60 preferred", "" })
                .Concat(lines.SkipWhile(l => !l.StartsWith("target 4354"))));
            _model.UpdateDisplaySettings();

            Assert.Equal(Topology.Single, _model.SelectedTopology);
            // The single layout holds the DP monitor alone, on source 0 at the origin, at the
            // asserted 1024x768.
            Assert.Equal("4353:0@0,0 1024x768", Layout());
            // Loading the settings does not count as an edit.
            Assert.False(_model.IsModifiedDisplaySettings());
        }

        [Fact]
        public void AddingHdmiInExtend_PlacesItRightOfThePanel_ThenCloneAndBackToSingle()
        {
            _vm.SelectedTopology = Topology.Extend;
            // With HDMI unticked, the Extend layout holds only the panel, and the model refuses to
            // commit it.
            Check(Hdmi).IsEnabled = false;
            Assert.Equal("4352:0@0,0 1920x1080", Layout());
            Assert.False(_model.CanCommitDisplaySettings());

            Check(Hdmi).IsEnabled = true;
            // Ticking HDMI puts it on source 1, to the right of the panel at x = 1920, the panel's
            // width.
            Assert.Equal("4352:0@0,0 1920x1080 4354:1@1920,0 2560x1440", Layout());
            Assert.Equal(2, _vm.NowDisplaySettings.Count);

            _vm.SelectedTopology = Topology.Clone;
            // Clone puts both targets on source 0 at the origin with one common size and merges
            // them into one screen item.
            Assert.Equal("4352:0@0,0 1024x768 4354:0@0,0 1024x768", Layout());
            Assert.Single(_vm.NowDisplaySettings);

            _vm.SelectedTopology = Topology.Internal;
            // Choosing Internal in the view model shows up as Single in the model.
            Assert.Equal(Topology.Single, _model.SelectedTopology);
            Assert.Equal("4352:0@0,0 1024x768", Layout());
            // The layout then matches the starting state again, so nothing counts as modified.
            Assert.False(_model.IsModifiedDisplaySettings());
        }

        [Fact]
        public void AddingInCloneKeepsTheExtendLayout()
        {
            _vm.SelectedTopology = Topology.Extend;
            Check(Hdmi).IsEnabled = false;
            Check(Hdmi).IsEnabled = true;
            _vm.SelectedTopology = Topology.Clone;
            Check(Hdmi).IsEnabled = false;
            // Toggling HDMI while in Clone must not wipe the positions that Extend set up.
            Check(Hdmi).IsEnabled = true;

            _vm.SelectedTopology = Topology.Extend;
            Assert.Equal("4352:0@0,0 1920x1080 4354:1@1920,0 2560x1440", Layout());
        }

        [Fact]
        public void AMonitorTheSystemRefuses_StaysUnticked_WithTheReason()
        {
            _vm.SelectedTopology = Topology.Extend;
            Check(Hdmi).IsEnabled = false;
            // The monitor is unplugged after being unticked, so ticking it again is refused.
            TestEnvironment.Displays(hdmiConnected: false);
            Check(Hdmi).IsEnabled = true;

            Assert.False(Check(Hdmi).IsEnabled);
            Assert.Equal("4352:0@0,0 1920x1080", Layout());
            // The refusal reason is read through IDataErrorInfo's indexer under the property name
            // "AvailableDisplays".
            Assert.Equal(Display.Configuration.Properties.Resources.Error_CannotAddDisplayAnyMore,
                ((System.ComponentModel.IDataErrorInfo)_vm)["AvailableDisplays"]);
        }

        [Fact]
        public void SettingThePrimary_MovesItToTheOrigin()
        {
            _vm.SelectedTopology = Topology.Extend;
            // Reached straight from the start, Extend puts HDMI on source 0 at the origin and the
            // panel on source 1 at x = 2560. This is the reverse of the untick-then-tick order
            // above.
            Assert.Equal("4352:1@2560,0 1920x1080 4354:0@0,0 2560x1440", Layout());

            Screen(Panel).IsMainDisplay = true;

            // Moving the primary to the origin shifts every screen by the same offset: the panel
            // moves by -2560, so HDMI ends up at -2560, 0. The source ids stay the same.
            Assert.Equal("4352:1@0,0 1920x1080 4354:0@-2560,0 2560x1440", Layout());
            Assert.True(Screen(Panel).IsMainDisplay);
            Assert.False(Screen(Hdmi).IsMainDisplay);
        }

        [Fact]
        public void MovingAScreen_SnapsItToTheOthersEdge()
        {
            _vm.SelectedTopology = Topology.Extend;

            Screen(Panel).Position = new Point(300, 1500);

            // Dropped at (300, 1500), the panel snaps to y = 1440, HDMI's bottom edge, and keeps x
            // = 300.
            Assert.Equal("4352:1@300,1440 1920x1080 4354:0@0,0 2560x1440", Layout());

            // With no other screen to snap to, the one left stays at the origin.
            Check(Hdmi).IsEnabled = false;
            Screen(Panel).Position = new Point(300, 200);
            // The lone panel goes back to the origin, and its source id becomes 0.
            Assert.Equal("4352:0@0,0 1920x1080", Layout());
        }

        [Fact]
        public void Commit_AppliesTheLayout_AndRevertRestoresTheEarlierOne()
        {
            // Before any commit, only the panel is applied.
            Assert.Equal("4352@0,0 1920x1080", Applied());
            _vm.SelectedTopology = Topology.Extend;
            Assert.True(_model.CanCommitDisplaySettings() && _model.IsModifiedDisplaySettings());

            _model.Commit();
            Assert.Equal("4352@2560,0 1920x1080 4354@0,0 2560x1440", Applied());
            // Undo puts the earlier layout back and ends the pending commit.
            _model.UndoDisplaySettings();
            Assert.Equal("4352@0,0 1920x1080", Applied());
            Assert.False(_model.IsCommiting);

            _model.Commit();
            // Commit followed by CommitCurrentDisplaySettings keeps the new layout. It becomes the
            // current one, so the edit is no longer modified.
            _model.CommitCurrentDisplaySettings();
            Assert.Equal("4352@2560,0 1920x1080 4354@0,0 2560x1440", Applied());
            Assert.Equal(Topology.Extend, _model.CurrentDisplaySettings.TopologyId);
            Assert.False(_model.IsModifiedDisplaySettings());
        }

        [Fact]
        public void RevertAfterAMoveOrAnotherPrimary_PutsTheScreensBack()
        {
            TestEnvironment.Displays("extend");
            // Starting from an applied Extend layout, the model is reread so that its current
            // settings match it.
            _model.UpdateDisplaySettings();
            string before = Applied();

            Screen(Panel).Position = new Point(300, 1500);
            _model.Commit();
            Assert.NotEqual(before, Applied());
            _model.UndoDisplaySettings();
            // Reverting a commit made after a move must restore the exact earlier positions.
            Assert.Equal(before, Applied());

            Screen(Hdmi).IsMainDisplay = true;
            _model.Commit();
            Assert.NotEqual(before, Applied());
            _model.UndoDisplaySettings();
            // The same holds after changing the primary, which shifts every screen.
            Assert.Equal(before, Applied());
        }

        [Fact]
        public void CommitWithAnotherPrimary_AppliesThatScreenAtTheOrigin()
        {
            _vm.SelectedTopology = Topology.Extend;
            Screen(Panel).IsMainDisplay = true;

            _model.Commit();
            _model.CommitCurrentDisplaySettings();

            // The panel, made primary, is applied at the origin, and HDMI is shifted to -2560, 0.
            Assert.Equal("4352@0,0 1920x1080 4354@-2560,0 2560x1440", Applied());
        }
    }
}
