/*
 * Static helpers that each create a fresh display device, run one query and dispose the device
 * when it implements IDisposable. The internal-panel queries scan all display paths for one whose
 * connector is INTERNAL. Failure is reported as false, an empty DisplayItem, or 0.
 */
namespace Solvimex.Display.Tools
{
    using System;
    using Solvimex.Display.Control;
    using Solvimex.Display.DataType;

    public class DisplayTools
    {
        /// <summary>
        /// <paramref name="mode" />に内蔵パネル解像度を取得します。
        /// </summary>
        /// <param name="mode">表示解像度</param>
        /// <returns>true:成功/false:失敗</returns>
        public static bool GetInternalPanelMode(ref TargetModeInfo mode)
        {
            IDisplayDevice dev = DisplayDeviceBase.CreateInstance();

            if (dev == null)
                return false;

            // The as-cast lets using accept a device type that may not implement IDisposable; a
            // null result skips disposal. Returning from inside the loop still disposes the
            // device.
            using (dev as IDisposable)
            foreach (DisplayPathInfo path in dev.GetAllDisplayPaths())
            {
                if (path.GetOutputConnector() == OutputTechnology.INTERNAL)
                {
                    // Only the first internal path is used. On a false result, mode is left as the
                    // caller passed it.
                    mode = dev.GetPreferredMode(path);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 現在の表示形態を返します。
        /// </summary>
        /// <returns>現在の表示形態</returns>
        public static DisplayItem GetCurrentDisplays()
        {
            IDisplayDevice dev = DisplayDeviceBase.CreateInstance();

            // The return inside using evaluates GetCurrentDisplay first and then disposes the
            // device.
            if (dev != null)
                using (dev as IDisposable)
                    return dev.GetCurrentDisplay();

            return new DisplayItem();
        }

        /// <summary>
        /// 内蔵パネルのDPI値を返します。
        /// </summary>
        /// <returns>内蔵パネルのDPI値</returns>
        public static double GetInternalPanelDPI()
        {
            IDisplayDevice dev = DisplayDeviceBase.CreateInstance();

            if (dev == null)
                return 0;

            using (dev as IDisposable)
            foreach (DisplayPathInfo path in dev.GetAllDisplayPaths())
            {
                if (path.GetOutputConnector() == OutputTechnology.INTERNAL)
                {
                    Solvimex.Display.DataType.TargetModeInfo mode = dev.GetPreferredMode(path);
                    byte[] edid = dev.GetEDID(path);

                    // Only bytes 21 and 22 are read; in the EDID layout they hold the horizontal
                    // and vertical image size in centimetres.
                    if (edid != null && edid.Length >= 127)
                    {
                        double dpcmX = edid[21];
                        double dpcmY = edid[22];
                        // The variable named dpi holds the diagonal size in centimetres divided by
                        // 2.54, which is the diagonal in inches.
                        double dpi = Math.Sqrt(Math.Pow(dpcmY, 2) + Math.Pow(dpcmX, 2)) / 2.54;
                        // Diagonal of the preferred mode's ActiveSize. Dividing it by the inch
                        // diagonal gives dots per inch; for example, 34×19 cm gives 15.33 in, and
                        // 1920×1080 gives 2202.9, so the result is about 143.7.
                        double panel_inch = Math.Sqrt(Math.Pow(mode.ActiveSize.Y, 2) + Math.Pow(mode.ActiveSize.X, 2));
                        // A zero size means no physical size was given. The path is skipped to
                        // avoid dividing by zero, and the loop can still try another internal
                        // path.
                        if (dpi == 0) continue;
                        double dpi_conv = panel_inch / dpi;
                        return dpi_conv;
                    }
                    continue;
                }
            }

            // Reached when no internal path gives a usable EDID.
            return 0;
        }
    }
}
