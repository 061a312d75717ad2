/*
 * Checks the DisplayManager's stored layouts, its per-monitor path memory and its EDID parsing
 * against the monitor setups that TestEnvironment writes. Each test writes its environment first
 * and then creates a manager in a using block. The reorder test creates two managers one after the
 * other, to show that order and deletions are stored beyond one instance. CurrentKey reports which
 * stored layout matches what is applied, and SetResolution changes the first path's source size.
 */
using System.Linq;
using Solvimex.Display;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The display core's own store and bookkeeping through <c>new DisplayManager()</c> as the pages create it,
    /// on the display API stand-in (an internal panel, target 4352, and an HDMI monitor, target 4354).
    /// </summary>
    public class DisplayCoreTests
    {
        const uint Panel = 4352, Hdmi = 4354;

        /// <summary>
        /// GetAvailableDisplayKeys fills current through ref with the key that matches the applied
        /// layout; the returned key list is discarded.
        /// </summary>
        static string CurrentKey(DisplayManager dm)
        {
            string current = null;
            dm.GetAvailableDisplayKeys(ref current);
            return current;
        }

        /// <summary>
        /// Flags the item with IsSourceResolution and sets a new size on path 0 before handing it
        /// to SetDisplayResolution, whose result it returns.
        /// </summary>
        static bool SetResolution(DisplayManager dm, uint width, uint height)
        {
            DisplayItem item = dm.GetCurrentDisplayState();
            item.IsSourceResolution = true;
            item[0].SourceMode.Width = width;
            item[0].SourceMode.Height = height;
            return dm.SetDisplayResolution(item);
        }

        [Fact]
        public void SavedLayout_IsRecognisedByItsResolution_AndRestored()
        {
            // In this environment only HDMI is active, so path 0 is target 4354.
            TestEnvironment.Displays("external");
            using (var dm = new DisplayManager())
            {
                Assert.True(SetResolution(dm, 1280, 1024));
                Assert.True(dm.SaveCurrentDisplayState("tall", DisplaySaveFlag.SaveResolution));
                // The newly saved layout is first in the key list and matches at once.
                string key = dm.GetAllDisplayKeys()[0];
                Assert.Equal(key, CurrentKey(dm));

                // same width, other height: no longer the saved layout
                Assert.True(SetResolution(dm, 1280, 720));
                Assert.NotEqual(key, CurrentKey(dm));

                // Restoring brings 1280x1024 back on HDMI, and the saved key matches again.
                Assert.True(dm.RestoreDisplayState(key));
                Assert.Equal("4354:1280x1024", string.Join(" ", TestEnvironment.Applied().Select(p => p.TargetId + ":" + p.Width + "x" + p.Height)));
                Assert.Equal(key, CurrentKey(dm));
            }
        }

        [Fact]
        public void AvailableDisplays_AddTheInactiveMonitorAtItsPreferredMode_InTheDevicesOrder()
        {
            TestEnvironment.Displays();
            using (var dm = new DisplayManager())
            {
                DisplayItem available = dm.GetAvailableDisplays();

                // Available paths follow the order of GetDisplayAllPathInfos.
                Assert.Equal(dm.GetDisplayAllPathInfos().Select(p => p.TargetID), available.Select(p => p.TargetID));
                DisplayPathInfo hdmi = available.Single(p => p.TargetID == Hdmi);
                // The inactive HDMI monitor is filled in at 2560x1440, for both its target size
                // and its source size.
                Assert.Equal(new Region2D(2560, 1440), hdmi.TargetMode.ActiveSize);
                Assert.Equal(2560u, hdmi.SourceMode.Width);
                Assert.Equal(1440u, hdmi.SourceMode.Height);
            }
        }

        [Fact]
        public void ReorderAndDelete_AreKeptForTheNextDisplayManager()
        {
            TestEnvironment.Displays();
            string[] order;
            using (var dm = new DisplayManager())
            {
                Assert.Equal(new[] { "internal", "clone", "external", "extend", "switch" }, dm.GetAllDisplayKeys());
                // Traced order: the start is internal, clone, external, extend, switch. Moving
                // external to 0 gives external, internal, clone, extend, switch. The swap gives
                // external, switch, clone, extend, internal.
                Assert.True(dm.MoveOrder("external", 0));
                Assert.True(dm.SwapOrderOfKeys("internal", "switch"));
                // A swap with an unknown key returns false and leaves the order as it was.
                Assert.False(dm.SwapOrderOfKeys("internal", "no-such-layout"));
                dm.DeleteDisplayItem("clone");
                order = dm.GetAllDisplayKeys();
                // Deleting clone leaves the four asserted keys.
                Assert.Equal(new[] { "external", "switch", "extend", "internal" }, order);
            }
            using (var dm = new DisplayManager())
            {
                // A second manager reads the same order, so the changes were stored.
                Assert.Equal(order, dm.GetAllDisplayKeys());
                // A deleted key still answers, with Topology.Unknown.
                Assert.Equal(Topology.Unknown, dm.GetDisplayItemInfo("clone").TopologyId);

                dm.RestoreDefault();
                // RestoreDefault brings the deleted clone layout back.
                Assert.Contains("clone", dm.GetAllDisplayKeys());
            }
        }

        [Fact]
        public void InactiveMonitor_IsRememberedWithItsModes()
        {
            TestEnvironment.Displays();
            using (var dm = new DisplayManager())
            {
                DisplayPathInfo hdmi = dm.GetAvailableDisplays().Single(p => p.TargetID == Hdmi);
                // An inactive monitor has no source.
                Assert.Equal(DisplayPathInfo.InvalidSourceID, hdmi.SourceID);
                Assert.True(dm.SaveDisplahPathInfo(hdmi));

                DisplayPathInfo other = hdmi.Clone();
                other.TargetMode = new TargetModeInfo();
                other.SourceMode = new SourceModeInfo();
                // Loading with empty modes fills them in from the saved entry, and the source
                // stays invalid.
                DisplayPathInfo loaded = dm.LoadDisplayPathInfo(other);
                Assert.Equal(new Region2D(2560, 1440), loaded.TargetMode.ActiveSize);
                Assert.Equal(1440u, loaded.SourceMode.Height);
                Assert.Equal(DisplayPathInfo.InvalidSourceID, loaded.SourceID);
            }
        }

        [Fact]
        public void ParseEDID_ReadsTheIdsAndTheMonitorName()
        {
            byte[] edid = StringToBytes(
                "00FFFFFFFFFFFF00633A0127452301000C200104803C22780AEE91A3544C9926" +
                "0F5054000000010101010101010101010101010101010E5F00A0A0A033503020" +
                "350058542100001A000000FC0058595A203237510A2020202020000000FD0030" +
                "4B1EA03C000A20202020202000000010000000000000000000000000000000F0");
            TargetDeviceName tdn = new TargetDeviceName();
            Assert.True(DisplayDevice.ParseEDID(edid, ref tdn));
            // Both ids and the monitor name are read from the EDID.
            Assert.Equal(0x3A63u, tdn.EdidManufactureId);
            Assert.Equal(0x2701u, tdn.EdidProductCodeId);
            Assert.Equal("XYZ 27Q", tdn.MonitorFriendlyDeviceName);

            // With its first byte changed, the EDID is rejected.
            edid[0] = 0x01;
            Assert.False(DisplayDevice.ParseEDID(edid, ref tdn));
        }

        static byte[] StringToBytes(string hex)
        {
            // Each pair of hex digits becomes one byte; if the length is odd, integer division
            // drops the last digit.
            return Enumerable.Range(0, hex.Length / 2).Select(i => System.Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
