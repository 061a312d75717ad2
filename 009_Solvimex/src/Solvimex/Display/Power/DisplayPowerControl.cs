/*
 * Turns monitors on or off and reads their power state, either for every path of one desktop
 * source or for a single display path. It works through a display device taken from the real GPU.
 * The constructor creates that device once and caches whether it supports monitor-power control.
 * The four Set/Get power methods return false without calling the device when that flag is false,
 * and the flag is false whenever no device was created. GetVGAPowerState does not use the device;
 * it queries a BIOS handler that it creates and disposes on each call.
 */
namespace Solvimex.Display.Power
{
    using System;
    using Solvimex.Display.Control;
    using Solvimex.Display.DataType;
    using Solvimex.BIOS;

    public class DisplayPowerControl : IDisposable
    {
        /// <summary>
        /// Shared by every method. It is null when CreateInstanceByRealGPU returned null, and it is
        /// set to null by Dispose.
        /// </summary>
        private IDisplayDevice displayDevice;
        /// <summary>
        /// Computed once in the constructor; it gates all four power Set/Get methods.
        /// </summary>
        private bool issupproted_MonitorPowerControl;

        /// <summary>
        /// Tests only the MonitorPower bit of the device's supported-function flags, and needs a
        /// non-null device.
        /// </summary>
        private bool isSupprotedMonitorPowerControl()
        {
            IDisplayDevice dev = this.displayDevice;
            PowerControlFunction pcf = dev.GetSupportedPowerControlFunction();
            return (pcf & PowerControlFunction.MonitorPower) == PowerControlFunction.MonitorPower;
        }

        public DisplayPowerControl()
        {
            IDisplayDevice dev = DisplayDeviceBase.CreateInstanceByRealGPU();
            this.displayDevice = dev;

            if (dev != null)
            {
                // The flags value can carry other functions, so masking isolates the MonitorPower
                // bit before comparing.
                bool f = (dev.GetSupportedPowerControlFunction() & PowerControlFunction.MonitorPower) == PowerControlFunction.MonitorPower;
                this.issupproted_MonitorPowerControl = f;
            }
            else
            {
                this.issupproted_MonitorPowerControl = false;
            }
        }

        public bool IsSupportedMonitorPowerControl
        {
            get
            {
                return this.issupproted_MonitorPowerControl;
            }
        }

        public DisplayItem GetCurrentDesktops()
        {
            IDisplayDevice dev = this.displayDevice;

            // With no device, the caller gets an empty DisplayItem instead of null.
            if (dev == null)
                return new DisplayItem();

            return dev.GetCurrentDisplay();
        }

        /// <summary>
        /// Applies the state to each current path whose SourceID matches. It stops at the first
        /// failure, and earlier paths stay switched. The result reflects the last attempt, and it
        /// is false when no path matches.
        /// </summary>
        public bool SetDesktopPowerState(uint isourceid, bool ison)
        {
            bool f = false;
            if (issupproted_MonitorPowerControl)
            {
                foreach (DisplayPathInfo path in displayDevice.GetCurrentDisplay())
                {
                    if (path.SourceID == isourceid)
                    {
                        // Switching off requests D2 rather than a full power-off state.
                        f = displayDevice.SetMonitorPowerState(path, ison ? PowerState.ON : PowerState.D2) == DisplayErrorCode.Success;
                        if (!f)
                            break;
                    }
                }
            }
            return f;
        }

        /// <summary>
        /// A single device call for exactly the given path; off is again mapped to D2.
        /// </summary>
        public bool SetDesktopPowerState(DisplayPathInfo path, bool ison)
        {
            bool f = false;
            if (issupproted_MonitorPowerControl)
            {
                PowerState state = ison ? PowerState.ON : PowerState.D2;
                if (displayDevice.SetMonitorPowerState(path, state) == DisplayErrorCode.Success)
                    f = true;
            }
            return f;
        }

        /// <summary>
        /// Reports the first matching path whose query succeeds. A matching path whose query fails
        /// is skipped, and the search continues. ison stays false when nothing succeeds.
        /// </summary>
        public bool GetDesktopPowerState(uint isourceid, out bool ison)
        {
            bool f = false;
            ison = false;
            if (issupproted_MonitorPowerControl)
            {
                foreach (DisplayPathInfo path in displayDevice.GetCurrentDisplay())
                {
                    if (path.SourceID == isourceid)
                    {
                        // Both values must be initialised because they are passed by ref; only the
                        // current state is used afterwards.
                        PowerState power = default(PowerState), savePower = default(PowerState);

                        if (displayDevice.GetMonitorPowerState(path, ref savePower, ref power) == DisplayErrorCode.Success)
                        {
                            // Any state other than ON, such as D2, is reported as off.
                            ison = (power == PowerState.ON) ? true : false;
                            f = true;
                            break;
                        }
                    }
                }
            }

            return f;
        }

        /// <summary>
        /// The single-path counterpart of the source-based query; the second ref argument is read
        /// into ison and the first is discarded.
        /// </summary>
        public bool GetDesktopPowerState(DisplayPathInfo path, out bool ison)
        {
            bool f = false;
            ison = false;
            if (issupproted_MonitorPowerControl)
            {
                PowerState power = default(PowerState), savePower = default(PowerState);
                if (displayDevice.GetMonitorPowerState(path, ref savePower, ref power) == DisplayErrorCode.Success)
                {
                    ison = (power == PowerState.ON) ? true : false;
                    f = true;
                }
            }
            return f;
        }

        /// <summary>
        /// Asks the BIOS handler for the display power state, passing OutputTechnology.Unknown and
        /// index 0. The result code reports only whether that call returned true.
        /// </summary>
        public DisplayErrorCode GetVGAPowerState(out bool ison)
        {
            BIOSHandler bh = null;
            BIOSHandler b = new BIOSHandler();

            try
            {
                bh = b;
                // The out parameter must be assigned before it is passed by ref, so it starts as
                // true and the handler may overwrite it.
                ison = true;
                if (bh.GetDisplayPowerState(OutputTechnology.Unknown, 0, ref ison) != true)
                {
                    return DisplayErrorCode.Fail;
                }
                return DisplayErrorCode.Success;
            }
            finally
            {
                // Runs on both return paths and on exceptions, so the handler created for this
                // call is always released.
                bh.Dispose();
            }
        }

        /// <summary>
        /// Releases only the device; the cached support flag is left unchanged.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (displayDevice != null) displayDevice.Dispose();
                displayDevice = null;
            }
        }

        /// <summary>
        /// この<see cref="DisplayPowerControl" />クラスを再利用はできなくなります。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
