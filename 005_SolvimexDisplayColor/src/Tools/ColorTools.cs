/*
 * Reads, compares, resets and applies per-connector display color settings, and stores or loads a
 * gamma lookup table in firmware through either a UEFI variable or a BIOS handler. Each display
 * method opens an IDisplayDevice in a using block and walks the current display paths. It matches
 * a path either by its OutputConnector value or by that value's name used as a key in a
 * ColorConfigContainer. It then copies the path into a local so GetColor, GetGammaRamp, SetColor
 * and SetGammaRamp can fill or send it, and disposes the device on return. The firmware and BIOS
 * methods report failure by returning false and leave a message in the shared static LastError,
 * and the ushort/byte and float/uint converters serve their serialized and per-entry table
 * formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Solvimex.Display.Color.DataType;
using Solvimex.Utility.Misc;
using Solvimex.BIOS;
using System.Runtime.InteropServices;


namespace Solvimex.Display.Color.Tools
{
    /// <summary>
    /// Holds no state apart from LastError, and every member is static, so callers can use the
    /// methods in any order. Each display method re-reads the current paths instead of caching
    /// them.
    /// </summary>
    public class ColorTools
    {
        /// <summary>
        /// GUID namespace, formatted with braces ("B"), under which the gamma table variable is
        /// written, read and cleared; this and the name below must both match for
        /// ReadConfigFromVariable to find what WriteConfigToVariable stored.
        /// </summary>
        static readonly Guid SolvimexGUID = new Guid("D1CF48A6-7DB9-4DB2-9625-B80323EBD35A");
        /// <summary>
        /// Firmware variable name shared by ClearVariable, WriteConfigToVariable and
        /// ReadConfigFromVariable.
        /// </summary>
        static readonly string GammaVariName = "GammaLUTLCD0";

        /// <summary>
        /// Last failure message from the firmware-variable and BIOS methods. It is static and
        /// shared and is not cleared on success. Some false returns (unsupported data type, CIE xyY
        /// data not ready, unknown unit size) leave it unchanged, so read it only right after a
        /// call that set it.
        /// </summary>
        public static string LastError
        {
            get;
            set;
        }
        //---------------------------------------------------------------------
        public static OutputTechnology FindOutputTechnology(string devname)
        {
            // Compares each enum member's name with devname using ordinal, case-sensitive string
            // equality, so "INTERNAL" matches but "internal" does not; this is the inverse of the
            // ToString keys used in ColorConfigContainer.Configs.
            foreach ( OutputTechnology tech in Enum.GetValues(typeof(OutputTechnology)))
            {
                if (tech.ToString() == devname)
                    return tech;
            }
            // No match yields -1 cast to the enum, a value outside its named members; callers must
            // test for it rather than expect an exception.
            return (OutputTechnology)(-1);
        }
        //---------------------------------------------------------------------
        public static IEnumerable<OutputTechnology> EnumCurrentDisplayMonitors()
        {
            // As an iterator, the device is created only when enumeration begins and disposed when
            // it completes or the enumerator is disposed; a connector is yielded once per current
            // path, with no removal of repeats.
            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    yield return path.OutputConnector;
                }
            }
            yield break;
        }
        //---------------------------------------------------------------------
        private static bool _isSameAsDefault(ColorData data)
        {
            return (data.Value == data.Default);
        }
        //---------------------------------------------------------------------
        private static bool _isSameAsDefault(GammaData data)
        {
            // True only when brightness, contrast and gamma all sit at their defaults; && stops at
            // the first differing component.
            return
                _isSameAsDefault(data.Brightness) &&
                _isSameAsDefault(data.Contrast) &&
                _isSameAsDefault(data.Gamma);
        }
        //---------------------------------------------------------------------
        private static bool _isSameAsDefault(ColorsData data)
        {
            // The color set counts as default only if all five channels, red, green, blue, hue and
            // saturation, equal their defaults. GetConfig uses this to decide whether a display is
            // described by its gamma ramp instead of its color values.
            return
                _isSameAsDefault(data.Red) &&
                _isSameAsDefault(data.Green) &&
                _isSameAsDefault(data.Blue) &&
                _isSameAsDefault(data.Hue) &&
                _isSameAsDefault(data.Saturation);
        }
        //---------------------------------------------------------------------
        public static bool IsSameAsDefault(OutputTechnology tech)
        {
            // Checks only the first current path with the given connector. A false result covers
            // three cases alike: connector absent, GetColor failing, or a value off its default.
            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    if (path.OutputConnector == tech)
                    {
                        // The path is copied into a local because a foreach iteration variable
                        // cannot be passed by ref; GetColor fills the copy's TargetMode.Colors.
                        DisplayPathInfo tpath = path;

                        if (dd.GetColor(ref tpath) != DisplayErrorCode.Success)
                            return false;

                        return _isSameAsDefault(tpath.TargetMode.Colors);
                    }
                }
            }
            return false;
        }
        //---------------------------------------------------------------------
        public static bool IsSameAsDefault(ColorConfigContainer config)
        {
            // True when no current path's connector name is a key in config.Configs, including an
            // empty container; the first read failure or non-default path returns false
            // immediately.
            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    if (config.Configs.ContainsKey(path.OutputConnector.ToString()))
                    {
                        DisplayPathInfo tpath = path;

                        if (dd.GetColor(ref tpath) != DisplayErrorCode.Success)
                            return false;

                        if (!_isSameAsDefault(tpath.TargetMode.Colors))
                            return false;
                    }
                }
            }
            return true;
        }
        //---------------------------------------------------------------------
        public static bool IsSameAsDefault(IDisplayDevice dd, ref DisplayPathInfo path)
        {
            // Because path is passed by ref, the color data read here stays in the caller's copy;
            // ApplyConfig relies on this to reset those same values afterwards.
            if (dd.GetColor(ref path) != DisplayErrorCode.Success)
                return false;

            if (!_isSameAsDefault(path.TargetMode.Colors))
                return false;

            return true;
        }
        //---------------------------------------------------------------------
        public static bool ResetActualColor(OutputTechnology tech = OutputTechnology.INTERNAL)
        {
            // Unlike most methods here, the device comes from CreateInstance rather than
            // CreateInstanceByRealGPU. Only the first path matching tech is handled; if none
            // matches, nothing is written and false is returned.
            using (IDisplayDevice dd = DisplayDevice.CreateInstance())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    if (path.OutputConnector == tech)
                    {
                        DisplayPathInfo tpath = path;

                        // When the color values can be read, they are reset to defaults and
                        // written back with SetColor; otherwise an identity gamma ramp is written
                        // instead.
                        if (dd.GetColor(ref tpath) == DisplayErrorCode.Success)
                        {
                            tpath.TargetMode.Colors.ResetToDefault();
                            LogHelper.Write("Reset {0} Actual Color Configuration by Native API", tech.ToString());
                            return (dd.SetColor(tpath) == DisplayErrorCode.Success);
                        }
                        else
                        {
                            // Marks the copy as carrying a table, as every SetGammaRamp call in
                            // this class does beforehand.
                            tpath.TargetMode.IsUseGammaTable = true;
                            GammaArray gamma = new GammaArray();
                            gamma.Red = new ushort[256];
                            gamma.Green = new ushort[256];
                            gamma.Blue = new ushort[256];
                            for (int i = 0; i <256; i++)
                            {
                                // Replicates the 8-bit index into both bytes of a 16-bit entry,
                                // spreading 0..255 evenly over 0..0xFFFF: i = 0x80 gives 0x8080, i
                                // = 255 gives 0xFFFF, i = 0 gives 0.
                                ushort value = (ushort)((i<<8) | (i  ));
                                gamma.Red[i] = value;
                                gamma.Green[i] = value;
                                gamma.Blue[i] = value;
                            }
                            tpath.TargetMode.GammaTable = gamma;
                            LogHelper.Write("Reset {0} Actual Color Configuration by OS API", tech.ToString());
                            return (dd.SetGammaRamp(tpath) == DisplayErrorCode.Success);
                        }
                    }
                }
            }
            return false;
        }

        //---------------------------------------------------------------------
        public static bool ResetToDefault(ColorConfigContainer config)
        {
            // Resets every current path whose connector name is a key in config, ignoring the
            // stored values and IsEnabled. It stops at the first failing read or write, so paths
            // handled earlier stay reset.
            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    if (config.Configs.ContainsKey(path.OutputConnector.ToString()))
                    {
                        DisplayPathInfo tpath = path;

                        if (dd.GetColor(ref tpath) != DisplayErrorCode.Success)
                            return false;

                        tpath.TargetMode.Colors.ResetToDefault();

                        if (dd.SetColor(tpath) != DisplayErrorCode.Success)
                            return false;
                    }
                }
            }
            return true;
        }

        //---------------------------------------------------------------------
        public static bool ApplyConfig(ColorConfigContainer config)
        {
            // Paths are matched by connector name and applied only when their entry is enabled. A
            // failure on one path returns false at once, so paths earlier in enumeration stay
            // changed while later ones are untouched.
            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    string devname = path.OutputConnector.ToString();
                    if (config.Configs.ContainsKey(devname) && config.Configs[devname].IsEnabled)
                    {
                        LogHelper.Write("found device {0}", devname);
                        DisplayPathInfo tpath = path;

                        if(config.Configs[devname].IsUseGammaRamp)
                        {
                            // Gamma ramp mode: the stored table goes onto the copy before the
                            // color check below, which reads color values into the same copy.
                            tpath.TargetMode.GammaTable = config.Configs[devname].GammaArray;

                            // When the current color values differ from their defaults, they are
                            // reset first so the ramp is written with default color settings. A
                            // failure of that SetColor is only logged and does not stop the ramp
                            // write.
                            if (!IsSameAsDefault(dd, ref tpath))
                            {
                                LogHelper.Write("Not Same as default, Reset to Default");
                                tpath.TargetMode.Colors.ResetToDefault();
                                DisplayErrorCode ret = dd.SetColor(tpath);
                                LogHelper.Write("Set Color Status {0}", ret.ToString());
                            }

                            // Marks the copy as carrying a table before SetGammaRamp, as in the
                            // other ramp writes here.
                            tpath.TargetMode.IsUseGammaTable = true;

                            if (dd.SetGammaRamp(tpath) != DisplayErrorCode.Success)
                                return false;
                        }
                        else
                        {
                            // Color mode: the stored color values replace the path's in one
                            // assignment and are written with SetColor; the stored gamma array is
                            // not used.
                            tpath.TargetMode.Colors = config.Configs[devname].Colors;

                            if (dd.SetColor(tpath) != DisplayErrorCode.Success)
                                return false;
                        }
                    }
                }
            }
            return true;
        }
        //---------------------------------------------------------------------
        public static bool ApplyConfigIncludeOS(ColorConfigContainer config)
        {
            // Same steps as ApplyConfig(ColorConfigContainer), but with the device from
            // CreateInstance instead of CreateInstanceByRealGPU; changes to one should be mirrored
            // in the other.
            using (IDisplayDevice dd = DisplayDevice.CreateInstance())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    string devname = path.OutputConnector.ToString();
                    if (config.Configs.ContainsKey(devname) && config.Configs[devname].IsEnabled)
                    {
                        LogHelper.Write("found device {0}", devname);
                        DisplayPathInfo tpath = path;

                        if(config.Configs[devname].IsUseGammaRamp)
                        {
                            tpath.TargetMode.GammaTable = config.Configs[devname].GammaArray;

                            if (!IsSameAsDefault(dd, ref tpath))
                            {
                                LogHelper.Write("Not Same as default, Reset to Default");
                                tpath.TargetMode.Colors.ResetToDefault();
                                DisplayErrorCode ret = dd.SetColor(tpath);
                                LogHelper.Write("Set Color Status {0}", ret.ToString());
                            }

                            tpath.TargetMode.IsUseGammaTable = true;

                            if (dd.SetGammaRamp(tpath) != DisplayErrorCode.Success)
                                return false;
                        }
                        else
                        {
                            tpath.TargetMode.Colors = config.Configs[devname].Colors;

                            if (dd.SetColor(tpath) != DisplayErrorCode.Success)
                                return false;
                        }
                    }
                }
            }
            return true;
        }
        //---------------------------------------------------------------------
        public static bool ApplyConfig(OutputTechnology tech, ColorConfig config)
        {
            // Applies config to the first current path whose connector equals tech. It skips the
            // IsEnabled check and does not reset color values before a ramp write. Returns false
            // if no path matches or the write fails.
            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    if (path.OutputConnector == tech)
                    {
                        DisplayPathInfo tpath = path;
                        if(config.IsUseGammaRamp)
                        {
                            tpath.TargetMode.GammaTable = config.GammaArray;
                            tpath.TargetMode.IsUseGammaTable = true;
                            
                            if (dd.SetGammaRamp(tpath) != DisplayErrorCode.Success)
                                return false;
                        }
                        else
                        {
                            tpath.TargetMode.Colors = config.Colors;

                            if (dd.SetColor(tpath) != DisplayErrorCode.Success)
                                return false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        //---------------------------------------------------------------------
        public static ColorConfigContainer GetConfig()
        {
            // Builds a container keyed by connector name from every current path whose gamma ramp
            // and color values both read successfully; paths failing either read are left out.
            ColorConfigContainer config = new ColorConfigContainer();

            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    DisplayPathInfo tpath = path;

                    // GetGammaRamp runs first, and && skips GetColor when it fails.
                    if (dd.GetGammaRamp(ref tpath) == DisplayErrorCode.Success &&
                        dd.GetColor(ref tpath) == DisplayErrorCode.Success)
                    {
                        ColorConfig cc = new ColorConfig();
                        cc.GammaArray = tpath.TargetMode.GammaTable;
                        cc.Colors = tpath.TargetMode.Colors;

                        // The mode is inferred: default color values mean the display is described
                        // by its gamma ramp, anything else by its color values. For example, a
                        // saturation value off its default makes IsUseGammaRamp false even when
                        // the ramp itself is also changed.
                        if (_isSameAsDefault(tpath.TargetMode.Colors))
                        {
                            cc.IsUseGammaRamp = true;
                        }
                        else
                        {
                            cc.IsUseGammaRamp = false;
                        }
                        // When two paths share a connector name, the first one enumerated is kept
                        // and later ones are dropped, so Add never sees a duplicate key.
                        if (!config.Configs.ContainsKey(path.OutputConnector.ToString()))
                            config.Configs.Add(path.OutputConnector.ToString(), cc);
                    }
                }
            }

            return config;
        }
        //---------------------------------------------------------------------
        public static ColorConfig GetConfig(OutputTechnology tech)
        {
            // Returns the first path matching tech with both ramp and colors filled in;
            // IsUseGammaRamp is left as the constructor sets it.
            using (IDisplayDevice dd = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    if (path.OutputConnector == tech)
                    {
                        DisplayPathInfo tpath = path; //configに問題がある値が取得されていた場合でも問答無用で取得して表示してしまう

                        if (dd.GetGammaRamp(ref tpath) != DisplayErrorCode.Success ||
                            dd.GetColor(ref tpath) != DisplayErrorCode.Success)
                        {
                            // break ends the loop, so a failed read on the first match yields null
                            // without trying later paths with the same connector.
                            break;
                        }

                        ColorConfig cc = new ColorConfig();
                        cc.GammaArray = tpath.TargetMode.GammaTable;
                        cc.Colors = tpath.TargetMode.Colors;

                        LogHelper.Write("Get Color Configuration by Real API");

                        return cc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// NativeAPIを使って取得した値を返す
        /// NativeAPIが取得に失敗したらOSのAPIの値を返す
        /// </summary>
        public static ColorConfig GetConfigIncludeOS(OutputTechnology tech)
        {
            // Tries the CreateInstanceByRealGPU route first; only a null result falls back to the
            // CreateInstance device.
            ColorConfig config = GetConfig(tech);
            if (config != null)
                return config;

            using (IDisplayDevice dd = DisplayDevice.CreateInstance())
            {
                foreach (DisplayPathInfo path in dd.GetCurrentDisplay())
                {
                    if (path.OutputConnector == tech)
                    {
                        DisplayPathInfo tpath = path; //configに問題がある値が取得されていた場合でも問答無用で取得して表示してしまう

                        if (dd.GetGammaRamp(ref tpath) != DisplayErrorCode.Success)
                        {
                            break;
                        }

                        // This fallback fills only GammaArray; Colors keeps whatever ColorConfig's
                        // constructor gives it.
                        ColorConfig cc = new ColorConfig();
                        cc.GammaArray = tpath.TargetMode.GammaTable;
                        LogHelper.Write("Get Color Configuration by OS API");

                        return cc;
                    }
                }
            }
            return null;
        }
        //---------------------------------------------------------------------
        public static byte[] UshortArrayToByteArray(ushort[] input)
        {
            // Little-endian packing, two bytes per entry: 0x1234 becomes 0x34 then 0x12. An empty
            // array yields an empty result.
            byte[] tmp = new byte[input.Length * 2];
            for (int i = 0; i < input.Length; i++)
            {
                tmp[i * 2] = (byte)(input[i] & 0xFF);
                tmp[i * 2+1] = (byte)((input[i] >> 8) & 0xFF);
            }
            return tmp;
        }

        public static ushort[] ByteArrayToUshortArray(byte[] input)
        {
            // Inverse of UshortArrayToByteArray; integer division drops an odd trailing byte, so 5
            // bytes give 2 entries.
            ushort[] tmp = new ushort[input.Length / 2];
            for (int i = 0; i < input.Length / 2; i++ )
            {
                ushort LSB = (ushort)input[i * 2];
                ushort MSB = (ushort)input[i * 2 + 1];

                // Combines high byte times 0x100 plus low byte: bytes 0x34, 0x12 give 0x12 * 0x100
                // + 0x34 = 0x1234. The sum is at most 0xFFFF, so the ushort arithmetic cannot
                // overflow.
                MSB *= 0x100;
                MSB += LSB;
                tmp[i] = MSB;
            }
            return tmp;
        }
        //---------------------------------------------------------------------
        public static bool IsSupportedFirmwareEnvironmentVariable()
        {
            NativeMethods.GetPrivilege();

            //GuidをUefi用にうみだす
            string strGuid = (new Guid("{00000000-0000-0000-0000-000000000000}")).ToString("B");
            string strName = "";

            // Probes with a null buffer and zero size, so no data is copied; only the error code
            // of a failed call is examined.
            uint ret = NativeMethods.GetFirmwareEnvironmentVariable(strName,
                                                                   (string)strGuid,
                                                                   IntPtr.Zero,
                                                                   0);
            // Support is decided solely by the last Win32 error: 998 means supported and any other
            // error means not. LastError records the code in hex either way.
            if(ret == 0)
            {
                int le = Marshal.GetLastWin32Error();
                LastError = string.Format("Check FirmwareEnvironmentVariable GetLastError() = {0:X}", le);
                if (le == 998)
                    return true;
                else
                    return false;
            }
            // A nonzero return also yields false.
            return false;
        }
        //---------------------------------------------------------------------
        public static bool IsSupportedGammaLutBiosFunction()
        {
            // The handler is disposed by using whether the query returns or throws; an exception
            // becomes false with its message in LastError.
            using (BIOSHandler bios = new BIOSHandler())
            {
                try
                {
                    return bios.IsSupportedGammaLutFunc();
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    return false;
                }
            }
        }
        //---------------------------------------------------------------------
        public static bool ClearVariable()
        {
            NativeMethods.GetPrivilege();

            // Writing with a null buffer and zero size removes the variable under this name and
            // GUID. A zero result is failure, with the Win32 error saved in hex.
            if (NativeMethods.SetFirmwareEnvironmentVariable(GammaVariName, SolvimexGUID.ToString("B"), IntPtr.Zero, 0) == 0)
            {
                LastError = string.Format("SetFirmwareEnvironmentVariable GetLastError() = {0:X}", Marshal.GetLastWin32Error());
                return false;
            }
            return true;
        }
        //---------------------------------------------------------------------
        public static bool WriteConfigToVariable(ColorConfig config)
        {
            NativeMethods.GetPrivilege();

            byte[] data = null;
            // Refreshes FlashColorDataType from the config's internal data before the switch reads
            // it.
            config.UpdateFlashColorDataByInternalData();
            // Only gamma ramp data can go into the variable. CIE xyY and any other type leave data
            // null and return false without touching the firmware or LastError.
            switch (config.FlashColorDataType)
            {
                case ColorDataPriority.CIExyY:
                    LogHelper.Write("Not Support CIExyY by Variable Function");
                    break;
                case ColorDataPriority.GammaRamp:
                    data = config.GetGammaLutStructure().Serialize();
                    break;
                default:
                    LogHelper.Write("Not Support by Variable Function");
                    break;
            }
            if (data == null)
                return false;

            // Marshal.SizeOf of a byte is 1, so byteCount equals data.Length, the size passed both
            // to the copy and to the firmware call.
            int byteCount = Marshal.SizeOf(data[0]) * data.Length;
            // This unmanaged buffer is freed in finally on every path, including the failure
            // return.
            IntPtr ptr = Marshal.AllocHGlobal(byteCount);

            try
            {
                Marshal.Copy(data, 0, ptr, data.Length);

                if (NativeMethods.SetFirmwareEnvironmentVariable(GammaVariName, SolvimexGUID.ToString("B"), ptr, byteCount) == 0)
                {
                    LastError = string.Format("SetFirmwareEnvironmentVariable GetLastError() = {0:X}", Marshal.GetLastWin32Error());
                    return false;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return true;
        }
        //---------------------------------------------------------------------
        public static bool ReadConfigFromVariable(out ColorConfig config)
        {
            NativeMethods.GetPrivilege();

            // config is assigned first because out parameters must be set on every return;
            // failures hand back a fresh ColorConfig, not null.
            config = new ColorConfig();

            // Buffer sized by LUTSTRUCT<ushort>.GetSize(256) for a 256-entry ushort table; the
            // read below must fill it exactly.
            int byteCount = LUTSTRUCT<ushort>.GetSize(256);
            IntPtr ptr = Marshal.AllocHGlobal(byteCount);
            try
            {
                uint retSize = NativeMethods.GetFirmwareEnvironmentVariable(GammaVariName, SolvimexGUID.ToString("B"), ptr, byteCount);
                Console.WriteLine("Read Size {0}", retSize);

                // A zero byte count means the read failed; the Win32 error is saved in hex.
                if (retSize == 0)
                {
                    LastError = string.Format("GetFirmwareEnvironmentVariable GetLastError() = {0:X}", Marshal.GetLastWin32Error());
                    return false;
                }
                else if (retSize != byteCount)//本来は可変長を生かしてSize違いのものを受け入れるべきだけど 対象のシステムなら個数が均等のはずなので
                {
                    // A read of any other length is also rejected, with the byte count in
                    // LastError.
                    LastError = string.Format("GetFirmwareEnvironmentVariable RegSize={0}", retSize);
                    return false;
                }

                // Allocate some managed memory. This is where  we are going to put the data we want to send:
                byte[] data = new byte[byteCount];

                // Copy contents of pointer to managed memory:
                Marshal.Copy(ptr, data, 0, byteCount);
                // The bytes are checked in order, signature first and then checksum. Only a table
                // passing both becomes the returned config, tagged as gamma ramp data.
                LUTSTRUCT<ushort> st = LUTSTRUCT<ushort>.DeSerialize(data);

                if (st.IsOKSignature() == false)
                {
                    LastError = string.Format("Signature is illegal");
                    return false;
                }
                else if (st.IsOKChecksum() == false)
                {
                    LastError = string.Format("Checksum is not ok, checksum = {0}", st.Checksum);
                    return false;
                }
                config = ColorConfig.FromStructure(st);
                config.FlashColorDataType = ColorDataPriority.GammaRamp;
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
        //---------------------------------------------------------------------
        public static uint float2uint(float v)
        {
            // Reinterprets the float's four bytes as a uint without numeric conversion, taking
            // BitConverter's bytes least significant first; on a little-endian machine 1.0f gives
            // 0x3F800000.
            byte[] b = BitConverter.GetBytes(v);

            return (uint)(b[0] | ((uint)b[1] << 8) | ((uint)b[2] << 16) | ((uint)b[3] << 24));
        }
        //---------------------------------------------------------------------
        public static float uint2float(uint v)
        {
            // Inverse of float2uint: splits v into bytes least significant first and reinterprets
            // them, so uint2float(float2uint(x)) returns x with its bits unchanged.
            byte[] b = new byte[4] { (byte)(v & 0xFF), (byte)((v & 0xFF00) >> 8), (byte)((v & 0xFF0000) >> 16) , (byte)((v & 0xFF000000) >> 24)};

            return BitConverter.ToSingle(b, 0);
        }
        //---------------------------------------------------------------------
        public static bool WriteGammaLutDataByBIOS(ColorConfig config)
        {
            // Every BIOS failure is thrown and caught below, becoming false with its message in
            // LastError; the handler is disposed before that catch runs.
            try
            {
                using (BIOSHandler bios = new BIOSHandler())
                {
                    // Refreshes FlashColorDataType so the switch sees the type matching the
                    // config's current data.
                    config.UpdateFlashColorDataByInternalData();

                    switch (config.FlashColorDataType)
                    {
                        case ColorDataPriority.CIExyY:
                            LogHelper.Write("Write CIE xyY Data");
                            // Only ready data is written; data that is not ready is logged, the
                            // switch breaks, and the method returns false without setting
                            // LastError.
                            if (config.Collection.IsReadyData())
                            {
                                List<CIExyYCollection> collections = new List<CIExyYCollection>();
                                collections.Add(config.Collection);
                                // A second collection is appended only when enabled, non-null and
                                // ready, so the table is built from one or two collections.
                                if(config.IsUseCIExyYCollection2 && config.Collection2 != null && config.Collection2.IsReadyData())
                                    collections.Add(config.Collection2);
                                LUTSTRUCT<float> st = CIExyYCollection.GetLutStructure(collections.ToArray());

                                LogHelper.Write("count={0} unitsize={1} checksume={2:X}", (int)st.Count, st.UnitSize, st.Checksum);
                                
                                //VB言語の仕様なのかヘッダを設定するタイミングで実際の値を作らないといけない
                                if (bios.WriteGammaLutHeader(0, (int)st.Count, (int)st.UnitSize, (uint)st.Checksum) == false)
                                    throw new Exception("Cannot Write Gamma Lut Header");

                                // The write order is fixed: a header with count, unit size and
                                // checksum, then one entry per index, then the execution call. Any
                                // failed step throws and stops the rest.
                                for (int i = 0; i < st.Count; i++)
                                {
                                    // Each float channel goes to the BIOS as its raw 32-bit
                                    // pattern via float2uint, which ReadGammaLutDataByBIOS undoes
                                    // with uint2float.
                                    if (bios.WriteGammaLutData(0, i, float2uint(st.Red[i]), float2uint(st.Green[i]), float2uint(st.Blue[i])) == false)
                                        throw new Exception("Cannot Write Gamma Lut Data");
                                }
                                if (bios.WriteGammaLutExecution(0) == false)
                                    throw new Exception("Cannot Write Gamma Lut Execution");

                                return true;
                            }
                            else
                            {
                                LogHelper.Write("CIE xyY Data is not ready");
                            }
                            break;
                        case ColorDataPriority.GammaRamp:
                            // Ushort entries are widened to uint without change, and the same
                            // header, data and execution order applies.
                            LUTSTRUCT<ushort> ramp = config.GetGammaLutStructure();

                            if (bios.WriteGammaLutHeader(0, (int)ramp.Count, (int)ramp.UnitSize, (uint)ramp.Checksum) == false)
                                throw new Exception("Cannot Write Gamma Lut Header");

                            for (int i = 0; i < ramp.Count; i++)
                            {
                                if (bios.WriteGammaLutData(0, i, (uint)ramp.Red[i], (uint)ramp.Green[i], (uint)ramp.Blue[i]) == false)
                                    throw new Exception("Cannot Write Gamma Lut Data");
                            }

                            if (bios.WriteGammaLutExecution(0) == false)
                                throw new Exception("Cannot Write Gamma Lut Execution");

                            return true;
                    }
                }
            }
            catch(Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            // Reached for any data type other than the two handled cases and for CIE xyY data that
            // is not ready.
            return false;
        }
        //---------------------------------------------------------------------
        public static bool ReadGammaLutDataByBIOS(out ColorConfig config)
        {
            // Set before the try so the out parameter is assigned on every path; failures return
            // this empty config.
            config = new ColorConfig();
            try
            {
                using (BIOSHandler bios = new BIOSHandler())
                {
                    int count = 0;
                    int unitsize = 0;
                    uint checksum = 0;
                    // The header gives the entry count, the unit size in bits and the checksum;
                    // the unit size chooses the table type.
                    if (bios.ReadGammaLutHeader(0, ref count, ref unitsize, ref checksum) == false)
                        throw new Exception("Cannot Read Gamma Lut Header");
                    //-----------------------------------------------
                    // Create constructor from Flash ROM
                    if (unitsize == (int)(Marshal.SizeOf(typeof(float)) * 8))
                    {
                        // A unit size of 32 (4-byte float × 8 bits) means a CIE xyY float table,
                        // and 16 (2-byte ushort × 8) below means a gamma ramp. Any other size
                        // skips both and returns false without setting LastError.
                        LUTSTRUCT<float> st = new LUTSTRUCT<float>();
                        st.Init();
                        st.Count = (uint)count;
                        st.UnitSize = (byte)unitsize;
                        st.Red = new float[count];
                        st.Green = new float[count];
                        st.Blue = new float[count];

                        for (int i = 0; i < count; i++)
                        {
                            uint r = 0, g = 0, b = 0;
                            if (bios.ReadGammaLutData(0, i, ref r, ref g, ref b) == false)
                                throw new Exception("Cannot Read gamma Lut Data Indiex=" + i.ToString());

                            // Each uint is the raw float bit pattern written by
                            // WriteGammaLutDataByBIOS, restored with uint2float.
                            st.Red[i] = uint2float(r);
                            st.Green[i] = uint2float(g);
                            st.Blue[i] = uint2float(b);
                        }
                        // Only the low byte of the header checksum is kept, so 0x1A7 becomes 0xA7,
                        // before IsOKChecksum checks it against the entries read.
                        st.Checksum = (byte)(checksum & 0xFF);

                        if (!st.IsOKChecksum())
                        {
                            throw new Exception(string.Format("Checksum is not ok, checksum = {0}", st.Checksum));
                        }

                        config = ColorConfig.FromStructure(st);
                        config.FlashColorDataType = ColorDataPriority.CIExyY;
                        return true;
                    }
                    //-----------------------------------------------
                    else if (unitsize == (int)(Marshal.SizeOf(typeof(ushort)) * 8))
                    {
                        LUTSTRUCT<ushort> st = new LUTSTRUCT<ushort>();
                        st.Init();
                        st.Count = (uint)count;
                        st.UnitSize = (byte)unitsize;
                        st.Red = new ushort[count];
                        st.Green = new ushort[count];
                        st.Blue = new ushort[count];

                        for (int i = 0; i < count; i++)
                        {
                            uint r = 0, g = 0, b = 0;
                            if (bios.ReadGammaLutData(0, i, ref r, ref g, ref b) == false)
                                throw new Exception("Cannot Read gamma Lut Data Indiex=" + i.ToString());

                            // Casting to ushort keeps only the low 16 bits of each BIOS value.
                            st.Red[i] = (ushort)r;
                            st.Green[i] = (ushort)g;
                            st.Blue[i] = (ushort)b;
                        }
                        // As in the float branch, only the checksum's low byte is stored before
                        // validation.
                        st.Checksum = (byte)(checksum & 0xFF);

                        if (!st.IsOKChecksum())
                        {
                            throw new Exception(string.Format("Checksum is not ok, checksum = {0}", st.Checksum));
                        }

                        config = ColorConfig.FromStructure(st);
                        config.FlashColorDataType = ColorDataPriority.GammaRamp;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and their message kept in LastError; the
                // method then returns false.
                Console.WriteLine(ex.Source);
                Console.WriteLine(ex.StackTrace);
                LastError = ex.Message;
            }
            return false;
        }

        //--------------------------------------------------------------------
        public static byte[] GetLCDPnpID()
        {
            // Eight bytes: seven ASCII characters of the ID followed by a byte left zero. When no
            // internal path exists the result is all zeros; with several, the last one enumerated
            // wins.
            byte[] pnpid = new byte[8];

            using (IDisplayDevice dd = DisplayDevice.CreateInstance())
            {
                // Scans every path from GetAllDisplayPaths, unlike the GetCurrentDisplay walks
                // elsewhere in this class.
                DisplayItem items = dd.GetAllDisplayPaths();
                foreach (DisplayPathInfo path in items)
                {
                    if (path.OutputConnector == OutputTechnology.INTERNAL)
                    {
                        uint man = path.TargetDevice.EdidManufactureId;
                        uint pro = path.TargetDevice.EdidProductCodeId;

                        /// Convert to PNPID
                        string id = string.Empty;
                        // Three letters are taken from 5-bit fields of the manufacturer ID, each
                        // plus 0x40 so that 1 maps to 'A'. For a low byte of 0x4C, the first
                        // letter is ((0x4C & 0x7E) >> 2) + 0x40 = 0x13 + 0x40 = 'S'.
                        id += (char)((((man & 0xff) & 0x7E) >> 2) + 0x40);
                        id += (char)(((man & 0x00000003) << 3) + ((man & 0x0000E000) >> 13) + 0x40);
                        id += (char)(((man & 0x00001F00) >> 8) + 0x40);
                        // The low 16 bits of the product code follow as four uppercase hex digits,
                        // so 0x05A3 gives "05A3", making seven characters in all.
                        id += string.Format("{0:X4}", pro & 0xFFFF);

                        ASCIIEncoding encoding = new ASCIIEncoding();
                        // Encodes exactly seven characters into pnpid starting at index 0, leaving
                        // the eighth byte as allocated.
                        encoding.GetBytes(id, 0, 7, pnpid, 0);
                    }
                }
            }

            return pnpid;
        }
    }
}
