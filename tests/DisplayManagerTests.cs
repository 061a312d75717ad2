/*
 * Runs the DisplayManager's layout jobs against the monitor setups that TestEnvironment writes: a
 * panel, target 4352, and an HDMI monitor, target 4354. Each test writes its environment, creates
 * a manager in a using block, and compares what the environment reports as applied through
 * Applied(). Apply always queries the available keys before it restores a key, so every restore
 * follows a fresh key query. The tests cover available keys, restoring the built-in and saved
 * layouts, resolution changes and zoom steps, panic recovery, and per-monitor path memory.
 */
using System.Linq;
using Solvimex.Display;
using Solvimex.Display.DataType;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// DisplayManager's jobs through the program's own <c>new DisplayManager()</c>, on the Windows display API stand-in
    /// (stubs/winapi) describing an internal panel (target 4352) and an HDMI monitor (target 4354).
    /// </summary>
    public class DisplayManagerTests
    {
        const uint Panel = 4352, Hdmi = 4354;

        /// <summary>What the stand-in has applied: "target@DISPLAYn:WxH+x+y" per active path.</summary>
        static string Applied()
        {
            // Entries keep the order of TestEnvironment.Applied(); they are not sorted.
            return string.Join(" ", TestEnvironment.Applied().Select(p => string.Format("{0}@{1}:{2}x{3}+{4}+{5}",
                p.TargetId, p.Display, p.Width, p.Height, p.X, p.Y)));
        }

        static bool Apply(DisplayManager dm, string key)
        {
            // The current key is filled in and then ignored; only the query itself is needed.
            string current = null;
            dm.GetAvailableDisplayKeys(ref current);
            return dm.RestoreDisplayState(key);
        }

        [Fact]
        public void AvailableLayouts_ListsWhatTheConnectedMonitorsAllow()
        {
            TestEnvironment.Displays();
            using (var dm = new DisplayManager())
            {
                string current = null;
                string[] keys = dm.GetAvailableDisplayKeys(ref current);

                // Only the panel is active at the start, so the matching key is internal.
                Assert.Equal("internal", current);
                // A superset check: more keys, such as switch, may appear as well.
                Assert.Superset(new[] { "internal", "clone", "extend", "external" }.ToHashSet(), keys.ToHashSet());
            }
        }

        [Fact]
        public void RestoreDisplayState_AppliesCloneExtendAndExternal()
        {
            TestEnvironment.Displays();
            using (var dm = new DisplayManager())
            {
                Assert.True(Apply(dm, "clone"));
                // Clone puts both targets on DISPLAY1 at the panel's 1920x1080.
                Assert.Equal("4352@1:1920x1080+0+0 4354@1:1920x1080+0+0", Applied());
                Assert.Equal(Topology.Clone, dm.GetCurrentDisplayState().TopologyId);

                Assert.True(Apply(dm, "extend"));
                // Extend gives HDMI its own DISPLAY2 at x = 1920, right of the panel, at its own
                // 2560x1440.
                Assert.Equal("4352@1:1920x1080+0+0 4354@2:2560x1440+1920+0", Applied());
                Assert.Equal(Topology.Extend, dm.GetCurrentDisplayState().TopologyId);

                Assert.True(Apply(dm, "external"));
                // External leaves HDMI alone, on DISPLAY1 at the origin.
                Assert.Equal("4354@1:2560x1440+0+0", Applied());
                Assert.Equal(Topology.Single_External, dm.GetCurrentDisplayState().TopologyId);
            }
        }

        [Fact]
        public void UnpluggedMonitor_LeavesOnlyThePanelsLayout_AndAnUnknownKeyIsRefused()
        {
            TestEnvironment.Displays(hdmiConnected: false);
            using (var dm = new DisplayManager())
            {
                string current = null;
                string[] keys = dm.GetAvailableDisplayKeys(ref current);
                // Every layout that needs HDMI drops out of the key list.
                Assert.Contains("internal", keys);
                Assert.DoesNotContain("clone", keys);
                Assert.DoesNotContain("extend", keys);
                Assert.DoesNotContain("external", keys);

                // An unknown key is refused, and the applied layout stays unchanged.
                Assert.False(dm.RestoreDisplayState("no-such-layout"));
                Assert.Equal("4352@1:1920x1080+0+0", Applied());
            }
        }

        [Fact]
        public void SaveCurrentDisplayState_ThenRestore_BringsTheSavedLayoutBack()
        {
            TestEnvironment.Displays("extend");
            using (var dm = new DisplayManager())
            {
                Assert.True(dm.SaveCurrentDisplayState("desk", DisplaySaveFlag.SaveResolution));
                // The new saved layout is first in the key list.
                string key = dm.GetAllDisplayKeys()[0];
                Assert.Equal("desk", dm.GetDisplayItemInfo(key).Name);

                Assert.True(Apply(dm, "internal"));
                Assert.Equal("4352@1:1920x1080+0+0", Applied());

                Assert.True(Apply(dm, key));
                // Restoring the saved key brings back the Extend layout that was active when it
                // was saved.
                Assert.Equal("4352@1:1920x1080+0+0 4354@2:2560x1440+1920+0", Applied());
            }
        }

        [Fact]
        public void SetDisplayResolution_AppliesASupportedMode_AndRefusesAnInvalidOne()
        {
            TestEnvironment.Displays();
            using (var dm = new DisplayManager())
            {
                DisplayItem item = dm.GetCurrentDisplayState();
                item.IsSourceResolution = true;
                item[0].SourceMode.Width = 1600;
                item[0].SourceMode.Height = 900;
                // 1600x900 is accepted and applied on the panel.
                Assert.True(dm.SetDisplayResolution(item));
                Assert.Equal("4352@1:1600x900+0+0", Applied());

                item = dm.GetCurrentDisplayState();
                item.IsSourceResolution = true;
                item[0].SourceMode.Width = 1920;
                item[0].SourceMode.Height = 1200;
                // 1920x1200 is refused, and the earlier 1600x900 stays applied.
                Assert.False(dm.SetDisplayResolution(item));
                Assert.Equal("4352@1:1600x900+0+0", Applied());
            }
        }

        [Fact]
        public void ZoomResolution_StepsThePanelDown_AndPanicBringsThePanelBack()
        {
            TestEnvironment.Displays();
            using (var dm = new DisplayManager())
            {
                // Each call steps the panel down one size: 1920x1080, then 1366x768, then
                // 1024x768.
                Assert.True(dm.ZoomResolution());
                Assert.Equal("4352@1:1366x768+0+0", Applied());
                Assert.True(dm.ZoomResolution());
                Assert.Equal("4352@1:1024x768+0+0", Applied());
                Assert.True(dm.ZoomResolution());
                // After 1024x768, the next step wraps back to 1920x1080.
                Assert.Equal("4352@1:1920x1080+0+0", Applied());

                Assert.True(Apply(dm, "external"));
                // After a switch to HDMI alone, panic puts the panel back at 1920x1080.
                dm.SetCurrentForPanic();
                Assert.Equal("4352@1:1920x1080+0+0", Applied());
            }
        }

        [Fact]
        public void DisplayPathInfo_IsRememberedPerMonitor()
        {
            TestEnvironment.Displays("extend");
            using (var dm = new DisplayManager())
            {
                DisplayItem current = dm.GetCurrentDisplayState();
                DisplayPathInfo hdmi = current.First(p => p.TargetID == Hdmi);
                // Nothing is saved for HDMI before the first save.
                Assert.False(dm.IsSavedDisplayPathInfo(hdmi));

                Assert.True(dm.SaveDisplahPathInfo(hdmi));
                Assert.True(dm.IsSavedDisplayPathInfo(hdmi));
                DisplayPathInfo other = hdmi.Clone();
                other.SourceMode = new SourceModeInfo(1024, 768, ColorFormat._32bpp, new PointL(0, 0));
                // Loading with a 1024x768 source mode returns the saved 2560 width.
                Assert.Equal(2560u, dm.LoadDisplayPathInfo(other).SourceMode.Width);

                // the panel's EDID has no monitor name: nothing to key its memory on
                Assert.False(dm.SaveDisplahPathInfo(current.First(p => p.TargetID == Panel)));
            }
        }
    }
}
