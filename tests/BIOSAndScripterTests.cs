using System.Linq;
using Solvimex.BIOS;
using Solvimex.Display;
using Solvimex.Display.DataType;
using Solvimex.Display.Power;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The BIOS without its HCI driver (the stand-in's CreateFileW finds no device), and the layout script
    /// (DisplayScripter) as DisplayManager writes and reads it.
    /// </summary>
    public class BIOSAndScripterTests
    {
        [Fact]
        public void BIOS_WithoutItsDriver_AnswersUnsupported_AndTheCallersTakeTheirOwnPath()
        {
            TestEnvironment.Displays();
            using (var bios = new BIOSHandler())
            {
                Assert.False(bios.IsSupportGetDigitalDisplayPortInfo());
                Assert.Null(bios.GetDigitalDisplayPortInfo());
                Assert.False(bios.IsSupportedGammaLutFunc());
                Assert.Null(bios.GetECVersion());
                Assert.Equal("Non-Solvimex Bios", bios.GetMachineTypeName());
            }
            using (var power = new DisplayPowerControl())
            {
                bool ison;
                // Only the return code is asserted; ison is not checked.
                Assert.Equal(DisplayErrorCode.Fail, power.GetVGAPowerState(out ison));
            }
        }

        static string Applied()
        {
            // For example, a path with TargetId 4354 at 1600x900 placed at 0,0 gives
            // "4354:1600x900+0+0". Paths are joined by spaces so a whole layout compares as one
            // string.
            return string.Join(" ", TestEnvironment.Applied().ConvertAll(p => string.Format("{0}:{1}x{2}+{3}+{4}", p.TargetId, p.Width, p.Height, p.X, p.Y)));
        }

        [Fact]
        public void ScriptOfTheCurrentLayout_BringsItBack_WithItsResolutions()
        {
            TestEnvironment.Displays("extend");
            using (var dm = new DisplayManager())
            {
                DisplayItem item = dm.GetCurrentDisplayState();
                item.IsSourceResolution = true;
                item[0].SourceMode.Width = 1600;
                item[0].SourceMode.Height = 900;
                Assert.True(dm.SetDisplayResolution(item));
                string layout = Applied();
                Assert.Contains("1600x900", layout);

                string[] script = dm.GetXMLByCurrentDisplayState();
                string current = null;
                // Neither the call's result nor current is asserted.
                dm.GetAvailableDisplayKeys(ref current);
                Assert.True(dm.RestoreDisplayState("internal"));
                // The restore must change the applied layout, so the equality below shows that the
                // script, not a leftover state, brought the layout back.
                Assert.NotEqual(layout, Applied());

                Assert.True(dm.SetDisplayState(new DisplayItem { Generator = script }));
                Assert.Equal(layout, Applied());

                // A script that names a refresh rate applies the monitor's mode at that rate.
                string[] at50 = script.Select(l => !l.Contains("device=\"HDMI\"") ? l : System.Text.RegularExpressions.Regex.Replace(
                    l.Replace("width=\"2560\" height=\"1440\"", "width=\"1920\" height=\"1080\""), "freqn=.* freqd=\"[0-9A-F]+\"", "freq=\"50\"")).ToArray();
                // at50 keeps every script line but the HDMI one. There, 2560x1440 becomes
                // 1920x1080 and the freqn…freqd pair is replaced by a single freq="50".
                Assert.True(dm.SetDisplayState(new DisplayItem { Generator = at50 }));
                // The state file is the SOLVIMEX_DISPLAY_STUB path with ".state" appended.
                Assert.Contains("path 4354 2 1 1 1920x1080@50", System.IO.File.ReadAllLines(System.Environment.GetEnvironmentVariable("SOLVIMEX_DISPLAY_STUB") + ".state"));
            }
        }
    }
}
