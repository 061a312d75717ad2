using Solvimex.Display;
using Solvimex.Display.Control;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The device chain on a machine without vendor drivers (atiadlxx.dll's stand-in is off, no nvapi, Mono has no
    /// Intel CUI COM server): the vendor nodes come up unsupported without throwing, and the chain goes on past them.
    /// </summary>
    public class VendorChainTests
    {
        [Fact]
        public void Chain_SkipsVendorNodesWhoseDriverIsAbsent()
        {
            TestEnvironment.Displays();

            Assert.Null(DisplayDevice.CreateInstanceByRealGPU());
            using (IDisplayDevice dd = DisplayDevice.CreateInstance())
            {
                Assert.Equal("DisplayDeviceCCD", dd.GetType().Name);
                Assert.Equal(GPUType.Generic | GPUType.Legacy, dd.GetUsedGPUType());
            }
        }
    }
}
