using System.IO;
using System.Linq;
using Solvimex.Display;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The gamma ramp of the display device chain (gdi32 on the GDI display of the target's source), which the Color page
    /// sets and reads through <c>DisplayDevice.CreateInstance()</c> and DisplayManager never reaches.
    /// </summary>
    public class DisplayDeviceCCDTests
    {
        [Fact]
        public void GammaRamp_IsSetOnTheTargetsDisplay_AndFailsForAnInactiveTarget()
        {
            string data = TestEnvironment.Displays();
            using (IDisplayDevice dd = DisplayDevice.CreateInstance())
            {
                DisplayPathInfo panel = dd.GetCurrentDisplay()[0];
                Assert.Equal(DisplayErrorCode.Success, dd.GetGammaRamp(ref panel));
                for (int i = 0; i < 256; i++)
                {
                    panel.TargetMode.GammaTable.Red[i] = (ushort)(i * 128);
                }
                Assert.Equal(DisplayErrorCode.Success, dd.SetGammaRamp(panel));

                // WORD[3][256] of \\.\DISPLAY1: red as set, green still the identity ramp
                string ramp = File.ReadAllLines(data + ".state").Single(l => l.StartsWith("gamma 1 ")).Substring(8);
                Assert.Equal("000000800100", ramp.Substring(0, 12));
                Assert.Equal("00000101", ramp.Substring(256 * 4, 8));

                DisplayPathInfo read = dd.GetCurrentDisplay()[0];
                Assert.Equal(DisplayErrorCode.Success, dd.GetGammaRamp(ref read));
                Assert.Equal(255 * 128, read.TargetMode.GammaTable.Red[255]);

                DisplayPathInfo hdmi = dd.GetAllDisplayPaths().First(p => p.TargetID == 4354);
                Assert.Equal(DisplayErrorCode.Fail, dd.GetGammaRamp(ref hdmi));
            }
        }
    }
}
