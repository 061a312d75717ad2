/*
 * Implements the Intel side of DisplayDeviceIntel on top of the CUI COM wrapper. The constructor
 * creates the wrapper and maps each attached device UID to its device type and status. When
 * nothing is found, it tears itself down through dfr. The remaining methods translate between the
 * generic DisplayItem/DisplayPathInfo model and the CUI structures, using the wrapper's
 * device-data, active-device, gamma-ramp and MCCS calls. The two current-state getters refresh
 * UidDevType and UidStatus through MappingUidDevType before reading them, and every method that
 * touches cui checks isSupported first, because dfr sets cui to null. I2C and AUX transfers are
 * split into chunks that fit the fixed driver buffers.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Color;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.Intel
{
    /// <summary>
    /// Displayの制御を行うクラス：INTEL専用 (Intel CUI SDK を使う部分)
    /// </summary>
    internal partial class DisplayDeviceIntel
    {
        // CUI の COM サーバー
        private IntelCUIWrapper cui = null;

        // TargetID (CUI の UID) ごとの EnumAttachableDevices の状態
        private Dictionary<uint, uint> UidStatus = new Dictionary<uint, uint>();

        // CUI で列挙するアダプター
        private static readonly string[] CUIDeviceNames = { @"\\.\Display1", @"\\.\Display2" };

        // MCCS (VCP) の電源モード
        private const uint VCP_POWER_MODE = 0xD6;
        /// <summary>
        /// Values of VCP code D6 exchanged with the monitor; the getter maps 1, 2 and 3 to ON, D1
        /// and D2 and reports any other reading as OFF.
        /// </summary>
        private const uint VCP_POWER_ON = 1;
        private const uint VCP_POWER_STANDBY = 2;
        private const uint VCP_POWER_SUSPEND = 3;
        private const uint VCP_POWER_OFF = 4;

        /********************
        コンストラクタ：CUI の COM サーバーを作り、デバイスが列挙できればサポート
         ********************/
        public DisplayDeviceIntel()
        {
            // Set before anything can fail, and dfr does not reset it, so the GPU type stays
            // recorded even for an unsupported device.
            gpuType = GPUType.Intel;

            // The wrapper's constructor catches its own exceptions, so a missing COM server shows
            // up only as IsInitialized being false.
            cui = new IntelCUIWrapper();
            if (cui.IsInitialized)
            {
                try
                {
                    // Support means enumeration found at least one attached, non-zero, distinct
                    // UID; an exception during enumeration is turned into no support instead of
                    // escaping the constructor.
                    MappingUidDevType();
                    isSupported = (UidDevType.Count > 0);
                }
                catch (Exception)
                {
                    isSupported = false;
                }
            }

            if (isSupported)
            {
                // Instance is published only for a supported device; otherwise dfr releases the
                // COM server and clears isSupported.
                Instance = this;
            }
            else
            {
                dfr();
            }
        }

        /********************
        デストラクタ：CUI の COM サーバーを解放
         ********************/
        private void dfr()
        {
            // The null check makes a repeated call harmless; after this, callers are kept away
            // from cui by the isSupported flag cleared below.
            if (cui != null)
            {
                cui.Dispose();
                cui = null;
            }
            // Instance is cleared only if it still points at this object, so tearing down one
            // device does not unpublish another.
            if (Instance == this)
            {
                Instance = null;
            }
            isSupported = false;
        }

        /********************
        Intel NativeからDevTypeと、IDのTargetIDのマッピングを得る
         ********************/
        private void MappingUidDevType()
        {
            // Both maps are rebuilt from scratch on every call, so devices gone since the last
            // call disappear from them.
            UidDevType.Clear();
            UidStatus.Clear();

            foreach (string name in CUIDeviceNames)
            {
                // Each adapter is probed at most MAX_MONITORS_PER_ADAPTER (6) times, giving at
                // most 12 UIDs across both adapter names.
                for (uint i = 0; i < IGFX.MAX_MONITORS_PER_ADAPTER; i++)
                {
                    uint uid, devType, status;
                    // The first failing index ends enumeration for that adapter; later indexes are
                    // not tried.
                    if (!cui.EnumAttachableDevices(name, i, out uid, out devType, out status))
                    {
                        break;
                    }
                    // UID 0, devices with the NOTATTACHED bit and UIDs already taken from an
                    // earlier adapter are skipped, so the first adapter to report a UID wins.
                    // Example: status 0x011 has bit 0x001 set and is skipped even though the
                    // ACTIVE bit 0x010 is also set.
                    if (uid == 0 || (status & IGFX.IGFX_DISPLAY_DEVICE_NOTATTACHED) != 0 || UidDevType.ContainsKey(uid))
                    {
                        continue;
                    }
                    UidDevType[uid] = devType;
                    UidStatus[uid] = status;
                }
            }
        }

        /********************
        現在の構成を、デバイスと解像度を含めて取得 (IGFX_GET_SET_CONFIGURATION)
         ********************/
        private DisplayErrorCode GetCurrentDisplayDeviceAll(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            IGFX_SYSTEM_CONFIG_DATA cfg = new IGFX_SYSTEM_CONFIG_DATA();

            // isSupported is tested first so the short-circuit never reaches cui once dfr has
            // nulled it.
            if (!isSupported || !cui.GetDeviceData(IGFX.IGFX_GET_SET_CONFIGURATION_GUID, ref cfg))
            {
                return DisplayErrorCode.NotSupport;
            }

            // Refreshed after the configuration read so that NewDisplayPathInfo can look up each
            // UID's device type.
            MappingUidDevType();
            // The primary display always gets source 0.
            item.Add(NewDisplayPathInfo(cfg.PriDispCfg, 0));
            // A zero secondary UID means single-display mode, so only the primary path is added.
            if (cfg.SecDispCfg.dwDisplayUID != 0)
            {
                // In Extend mode the secondary gets its own source 1; otherwise it shares source 0
                // with the primary, which GetActivePaths reads back as Clone.
                item.Add(NewDisplayPathInfo(cfg.SecDispCfg, (ConvTopologyToGeneric(cfg.dwOpMode) == Topology.Extend) ? 1u : 0u));
            }
            // Bits are ORed in, so flags already set by the caller survive.
            flag = flag | DisplayProcFlag.GetDevice | DisplayProcFlag.GetResolution;

            return DisplayErrorCode.Success;
        }

        /********************
        現在アクティブなデバイスだけを取得 (EnumAttachableDevices)
         ********************/
        private DisplayErrorCode GetCurrentDisplayDeviceOnly(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            MappingUidDevType();
            // Only devices whose status has the ACTIVE bit are reported; attached but inactive
            // devices stay out of item.
            foreach (KeyValuePair<uint, uint> e in UidStatus)
            {
                if ((e.Value & IGFX.IGFX_DISPLAY_DEVICE_ACTIVE) == 0)
                {
                    continue;
                }
                DisplayPathInfo dpi = NewDisplayPathInfo(e.Key);
                // These paths carry no resolution; the source ID only separates secondary (1) from
                // all others (0).
                dpi.SourceID = ((e.Value & IGFX.IGFX_DISPLAY_DEVICE_SECONDARY) != 0) ? 1u : 0u;
                item.Add(dpi);
            }
            flag = flag | DisplayProcFlag.GetDevice;

            // GetDevice is set even when nothing was active, but the result is then Fail.
            return (item.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /********************
        デバイスと解像度をまとめて設定 (IGFX_GET_SET_CONFIGURATION)
         ********************/
        private DisplayErrorCode SetDisplayAll(DisplayItem item, ref DisplayProcFlag flag)
        {
            Topology topology;
            // GetActivePaths puts the primary first and settles the topology; it is static and
            // touches no COM state, so it can run before the support check.
            List<DisplayPathInfo> active = GetActivePaths(item, out topology);

            // IGFX_SYSTEM_CONFIG_DATA holds only a primary and a secondary, so exactly one or two
            // active paths are accepted and anything else is NotSupport.
            if (!isSupported || active.Count == 0 || active.Count > 2)
            {
                return DisplayErrorCode.NotSupport;
            }

            IGFX_SYSTEM_CONFIG_DATA cfg = new IGFX_SYSTEM_CONFIG_DATA();
            cfg.dwOpMode = ConvTopologyToIntel(topology);
            cfg.PriDispCfg = NewDisplayConfigData(active[0]);
            // With a single path the secondary stays zeroed, the same zero UID that
            // GetCurrentDisplayDeviceAll reads as no secondary.
            if (active.Count > 1)
            {
                cfg.SecDispCfg = NewDisplayConfigData(active[1]);
            }
            // On driver failure the caller's flag is left unchanged.
            if (!cui.SetDeviceData(IGFX.IGFX_GET_SET_CONFIGURATION_GUID, ref cfg))
            {
                return DisplayErrorCode.Fail;
            }
            flag = flag | DisplayProcFlag.SetDevice | DisplayProcFlag.SetResolution;

            return DisplayErrorCode.Success;
        }

        /********************
        デバイスだけを切り替える (ChangeActiveDevices)
         ********************/
        private DisplayErrorCode SetDisplayDeviceOnly(DisplayItem item, ref DisplayProcFlag flag)
        {
            Topology topology;
            List<DisplayPathInfo> active = GetActivePaths(item, out topology);

            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }
            // Up to MAX_MONITORS_PER_ADAPTER (6) paths fit puidMonitor; zero or more than six
            // yields Fail here, where SetDisplayAll answers NotSupport.
            if (active.Count == 0 || active.Count > IGFX.MAX_MONITORS_PER_ADAPTER)
            {
                return DisplayErrorCode.Fail;
            }

            DEVICE_DISPLAYS dd = new DEVICE_DISPLAYS();
            // nSize is the marshaled size, which includes the 40-character inline Unicode name and
            // the fixed six-entry UID array.
            dd.nSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DEVICE_DISPLAYS));
            // The request always names the first adapter.
            dd.strDeviceName = CUIDeviceNames[0];
            dd.dwFlags = ConvTopologyToIntel(topology);
            // active[0] is the path GetActivePaths put first, i.e. the one at position (0,0) when
            // there is one.
            dd.uidPrimaryMonitor = active[0].TargetID;
            dd.nMonitors = (uint)active.Count;
            // Allocated at its full declared length because a ByValArray field must match
            // SizeConst when marshaled; unused slots stay 0.
            dd.puidMonitor = new uint[IGFX.MAX_MONITORS_PER_ADAPTER];
            for (int i = 0; i < active.Count; i++)
            {
                dd.puidMonitor[i] = active[i].TargetID;
            }
            if (!cui.ChangeActiveDevices(ref dd))
            {
                return DisplayErrorCode.Fail;
            }
            flag = flag | DisplayProcFlag.SetDevice;

            return DisplayErrorCode.Success;
        }

        /********************
        GammaRampの設定と取得 (CUI の Get/SetGammaRamp)
         ********************/
        private DisplayErrorCode GetGammaArray(ref DisplayPathInfo path)
        {
            // The driver exchanges one flat ramp of 3 × 256 = 768 words: red in entries 0-255,
            // green in 256-511, blue in 512-767.
            ushort[] ramp = new ushort[IGFX.MAX_GAMMA_ELEMENTS * 3];

            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }
            if (!cui.GetGammaRamp(path.TargetID, ramp))
            {
                return DisplayErrorCode.Fail;
            }

            GammaArray gamma = new GammaArray();
            gamma.Red = new ushort[IGFX.MAX_GAMMA_ELEMENTS];
            gamma.Green = new ushort[IGFX.MAX_GAMMA_ELEMENTS];
            gamma.Blue = new ushort[IGFX.MAX_GAMMA_ELEMENTS];
            // Each channel is copied out of its block; for example, green starts at index 256.
            Array.Copy(ramp, 0, gamma.Red, 0, IGFX.MAX_GAMMA_ELEMENTS);
            Array.Copy(ramp, IGFX.MAX_GAMMA_ELEMENTS, gamma.Green, 0, IGFX.MAX_GAMMA_ELEMENTS);
            Array.Copy(ramp, IGFX.MAX_GAMMA_ELEMENTS * 2, gamma.Blue, 0, IGFX.MAX_GAMMA_ELEMENTS);
            // Replaces any gamma table already on the path's target mode.
            path.TargetMode.GammaTable = gamma;

            return DisplayErrorCode.Success;
        }

        private DisplayErrorCode SetGammaArray(DisplayPathInfo path)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Channels 0, 1 and 2 are taken as red, green and blue, and each must hold exactly 256
            // entries.
            ushort[][] channels = GammaRampUInt16.GetGammaRamps(path.TargetMode, IGFX.MAX_GAMMA_ELEMENTS);

            ushort[] ramp = new ushort[IGFX.MAX_GAMMA_ELEMENTS * 3];
            for (int ch = 0; ch < 3; ch++)
            {
                // A null or wrongly sized channel returns Fail before anything is sent, so the
                // driver never receives a partly filled ramp.
                if (channels[ch] == null || channels[ch].Length != IGFX.MAX_GAMMA_ELEMENTS)
                {
                    return DisplayErrorCode.Fail;
                }
                Array.Copy(channels[ch], 0, ramp, ch * IGFX.MAX_GAMMA_ELEMENTS, IGFX.MAX_GAMMA_ELEMENTS);
            }

            return cui.SetGammaRamp(path.TargetID, ramp) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /********************
        利用できる表示 (保存されたアイテムのデバイスがすべて接続されているもの)
         ********************/
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            // Delegates entirely to GetConnectedItemKeys; no CUI call is made, so there is no
            // isSupported check.
            return GetConnectedItemKeys(queryMultiPath, ref keys);
        }

        /********************
        EDIDの取得 (IGFX_EDID)
         ********************/
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // ブロック0と、その拡張ブロック (ブロック0の126バイト目)
            uint blocks = 1;
            // At most four blocks are read, whatever the extension count says.
            for (uint block = 0; block < blocks && block < 4; block++)
            {
                IGFX_EDID_1_0 data = new IGFX_EDID_1_0();
                data.dwDisplayDevice = path.TargetID;
                data.dwEDIDBlock = block;
                // Sized to the 256-byte inline array that the marshaler requires, though only the
                // first 128 bytes of each block are kept.
                data.EDID_Data = new byte[256];
                if (!cui.GetDeviceData(IGFX.IGFX_EDID_GUID_1_0, ref data))
                {
                    // A failed read stops the loop but keeps the blocks already appended.
                    break;
                }
                for (int i = 0; i < 128; i++)
                {
                    edid.Add(data.EDID_Data[i]);
                }
                if (block == 0)
                {
                    // After block 0, the loop bound becomes 1 plus the extension count. Example:
                    // byte 126 = 1 gives blocks = 2, so blocks 0 and 1 are read and 256 bytes
                    // appended; byte 126 = 5 still stops after block 3.
                    blocks = 1u + data.EDID_Data[126];
                }
            }

            // Success whenever the list holds bytes after the reads.
            return (edid.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /********************
        I2C (DDC) の読み書き (IGFX_GET_SET_BUS_INFO)
         ********************/
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Split into chunks of IGFX_MAX_BUS_BUFSIZE (128) bytes, with the subaddress advanced
            // by the offset. Example: length 300 from subaddress 0 reads 128 bytes at 0, 128 at
            // 128 and 44 at 256. A length of zero or less makes no call and returns Success.
            for (int offset = 0; offset < length; offset += IGFX.IGFX_MAX_BUS_BUFSIZE)
            {
                IGFX_BUS_INFO bus = NewBusInfo(path, IGFX.IGFX_BUS_GET, address, subaddress + (uint)offset,
                                               Math.Min(length - offset, IGFX.IGFX_MAX_BUS_BUFSIZE));
                // A failing chunk returns Fail with the bytes of earlier chunks already appended
                // to buffer.
                if (!cui.GetDeviceData(IGFX.IGFX_GET_SET_BUS_INFO_GUID, ref bus))
                {
                    return DisplayErrorCode.Fail;
                }
                // dwSize is read from the structure as CallData copied it back after the call.
                for (int i = 0; i < bus.dwSize; i++)
                {
                    buffer.Add(bus.Data[i]);
                }
            }
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            for (int offset = 0; offset < buffer.Count; offset += IGFX.IGFX_MAX_BUS_BUFSIZE)
            {
                IGFX_BUS_INFO bus = NewBusInfo(path, IGFX.IGFX_BUS_SET, address, subaddress + (uint)offset,
                                               Math.Min(buffer.Count - offset, IGFX.IGFX_MAX_BUS_BUFSIZE));
                // Copies this chunk's slice of buffer into the fixed 128-byte Data array;
                // NewBusInfo already set dwSize to the slice length. An empty buffer sends nothing
                // and returns Success.
                buffer.CopyTo(offset, bus.Data, 0, (int)bus.dwSize);
                if (!cui.SetDeviceData(IGFX.IGFX_GET_SET_BUS_INFO_GUID, ref bus))
                {
                    return DisplayErrorCode.Fail;
                }
            }
            return DisplayErrorCode.Success;
        }

        /********************
        DisplayPort AUX の読み書き (IGFX_GET_SET_AUX_INFO)
         ********************/
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Native reads use IGFX_AUX_READ, I2C_MOT uses its own operation code, and every other
            // I2C kind uses IGFX_I2C_AUX_READ.
            uint op = (optype == AUXOpType.Native) ? IGFX.IGFX_AUX_READ :
                      (optype == AUXOpType.I2C_MOT) ? 5u : IGFX.IGFX_I2C_AUX_READ;
            // AUX transfers are limited to IGFX_MAX_AUX_BUFSIZE (16) bytes per call, so the
            // address advances by 16 per chunk. Example: 40 bytes at 0x100 become reads of 16 at
            // 0x100, 16 at 0x110 and 8 at 0x120.
            for (int offset = 0; offset < length; offset += IGFX.IGFX_MAX_AUX_BUFSIZE)
            {
                IGFX_AUX_INFO aux = NewAuxInfo(path, op, address + (uint)offset, Math.Min(length - offset, IGFX.IGFX_MAX_AUX_BUFSIZE));
                if (!cui.GetDeviceData(IGFX.IGFX_GET_SET_AUX_INFO_GUID, ref aux))
                {
                    return DisplayErrorCode.Fail;
                }
                for (int i = 0; i < aux.dwSize; i++)
                {
                    buffer.Add(aux.Data[i]);
                }
            }
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Native:8, I2C:0, I2C_Status_Req:2, I2C_MOT:4, I2C_MOT_Status_Req:6
            uint op = (optype == AUXOpType.Native) ? IGFX.IGFX_AUX_WRITE : (uint)(optype - AUXOpType.I2C) * 2u;
            // The non-native code comes from the AUXOpType order: subtract I2C (1) and double. For
            // example, I2C_Status_Req (2) gives (2 - 1) × 2 = 2. This depends on the enum values
            // staying consecutive.
            for (int offset = 0; offset < buffer.Count; offset += IGFX.IGFX_MAX_AUX_BUFSIZE)
            {
                IGFX_AUX_INFO aux = NewAuxInfo(path, op, address + (uint)offset, Math.Min(buffer.Count - offset, IGFX.IGFX_MAX_AUX_BUFSIZE));
                // Fills only the first dwSize bytes of the fixed 16-byte Data array.
                buffer.CopyTo(offset, aux.Data, 0, (int)aux.dwSize);
                if (!cui.SetDeviceData(IGFX.IGFX_GET_SET_AUX_INFO_GUID, ref aux))
                {
                    return DisplayErrorCode.Fail;
                }
            }
            return DisplayErrorCode.Success;
        }

        /********************
        3D GammaRamp : CUI に 3D LUT は無い
         ********************/
        protected override DisplayErrorCode CallSetGammaRamp3D(DisplayPathInfo path)
        {
            // Returns NotSupport even when isSupported is true; no device call is made.
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetGammaRamp3D(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /********************
        ガンマ/明るさ/コントラストの設定と取得 (IGFX_DESKTOP_GAMMA)
         ********************/
        protected override DisplayErrorCode CallSetColor(DisplayPathInfo path)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            ColorsData c = path.TargetMode.Colors;
            // Only the red, green and blue entries are sent; the white entry of ColorsData is not
            // used here.
            GammaData[] rgb = { c.Red, c.Green, c.Blue };
            IGFX_DESKTOP_GAMMA_ARGS args = NewDesktopGammaArgs(path);
            for (int ch = 0; ch < 3; ch++)
            {
                // Gamma is sent in hundredths and brightness and contrast as whole numbers, all
                // rounded with Math.Round, which rounds halves to even. Example: green gamma 2.2
                // goes to slot 1 as 220, and blue brightness 49.6 goes to slot 5 as 50.
                args.lGammaValues[ch] = (int)Math.Round(rgb[ch].Gamma.Value * 100.0);
                args.lGammaValues[ch + 3] = (int)Math.Round(rgb[ch].Brightness.Value);
                args.lGammaValues[ch + 6] = (int)Math.Round(rgb[ch].Contrast.Value);
            }
            return cui.SetDeviceData(IGFX.IGFX_DESKTOP_GAMMA, ref args) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        protected override DisplayErrorCode CallGetColor(ref DisplayPathInfo path)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            IGFX_DESKTOP_GAMMA_ARGS args = NewDesktopGammaArgs(path);
            if (!cui.GetDeviceData(IGFX.IGFX_DESKTOP_GAMMA, ref args))
            {
                return DisplayErrorCode.Fail;
            }

            GammaData[] rgb = new GammaData[3];
            for (int ch = 0; ch < 3; ch++)
            {
                // Inverse of CallSetColor: gamma slots are divided by 100 (220 becomes 2.2), while
                // brightness and contrast are taken as they are. Each value is wrapped with the
                // default, range and step from ColorDefines.
                rgb[ch] = new GammaData(
                    new ColorData(args.lGammaValues[ch] / 100.0, ColorDefines.GammaDefault, ColorDefines.GammaMin, ColorDefines.GammaMax, ColorDefines.GammaStep),
                    new ColorData(args.lGammaValues[ch + 3], ColorDefines.BrightnessDefault, ColorDefines.BrightnessMin, ColorDefines.BrightnessMax, ColorDefines.BrightnessStep),
                    new ColorData(args.lGammaValues[ch + 6], ColorDefines.ContrastDefault, ColorDefines.ContrastMin, ColorDefines.ContrastMax, ColorDefines.ContrastStep));
            }
            // The white entry is computed from the three channels by GammaData.CaluclateWhite, not
            // read from the driver.
            ColorsData colors = new ColorsData(GammaData.CaluclateWhite(rgb[0], rgb[1], rgb[2], false), rgb[0], rgb[1], rgb[2]);
            // Capabilities list the three channels and gamma, brightness and contrast only,
            // matching the nine values the driver exchanges; hue and saturation are not offered.
            colors.SetCapsColorChannel(ColorChannel.Red | ColorChannel.Green | ColorChannel.Blue);
            colors.SetCapsColorParam(ColorParam.Gamma | ColorParam.Brightness | ColorParam.Contrast);
            path.TargetMode.Colors = colors;

            return DisplayErrorCode.Success;
        }

        /********************
        MultiMonitorsCountを得る (IGFX_SUPPORTED_CONFIGURATIONS の組み合わせの最大数)
         ********************/
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            IGFX_TEST_CONFIG configs = new IGFX_TEST_CONFIG();
            // Must be exactly 140 × 3 = 420 entries to match the marshaled layout.
            configs.ConfigList = new uint[140 * 3];

            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }
            if (!cui.GetDeviceData(IGFX.IGFX_SUPPORTED_CONFIGURATIONS, ref configs))
            {
                return DisplayErrorCode.Fail;
            }

            int max = 0;
            // The driver's count is capped at 140 so indexing never passes the end of the list.
            for (int i = 0; i < configs.dwNumTotalCfg && i < 140; i++)
            {
                // Each configuration is three words, and the third is the secondary UID, so a
                // non-zero value counts as two displays. Example: secondaries 0, 5 and 0 give a
                // maximum of 2.
                max = Math.Max(max, (configs.ConfigList[i * 3 + 2] != 0) ? 2 : 1);
            }
            // With no configurations reported, the count is 0.
            count = max;
            return DisplayErrorCode.Success;
        }

        /********************
        モニタの電源 (MCCS の VCP D6)
         ********************/
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            uint value;

            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }
            if (!cui.MccsGetCurrent(path.TargetID, VCP_POWER_MODE, out value))
            {
                return DisplayErrorCode.Fail;
            }
            // The capability is fixed at D3; it is not queried from the monitor.
            capable = PowerState.D3;
            // Any reading other than 1, 2 or 3, including 4 and unknown values, is reported as
            // OFF.
            current = (value == VCP_POWER_ON) ? PowerState.ON :
                      (value == VCP_POWER_STANDBY) ? PowerState.D1 :
                      (value == VCP_POWER_SUSPEND) ? PowerState.D2 : PowerState.OFF;
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // PowerState.ON and D0 share 0, and OFF and D3 share 4, so D3 and any unlisted state
            // are sent as VCP value 4.
            uint value = (state == PowerState.ON) ? VCP_POWER_ON :
                         (state == PowerState.D1) ? VCP_POWER_STANDBY :
                         (state == PowerState.D2) ? VCP_POWER_SUSPEND : VCP_POWER_OFF;
            // MccsSetCurrent opens and closes its own MCCS handle for this single write.
            return cui.MccsSetCurrent(path.TargetID, VCP_POWER_MODE, value) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /********************
        以下は内部で使う変換
         ********************/
        private DisplayPathInfo NewDisplayPathInfo(uint uid)
        {
            uint devType;
            DisplayPathInfo dpi = new DisplayPathInfo();
            dpi.AdapterDevicePath = "Intel";
            dpi.TargetID = uid;
            // Starts invalid, which GetActivePaths treats as inactive; callers assign a real
            // source for an active device.
            dpi.SourceID = DisplayPathInfo.InvalidSourceID;
            dpi.IsTargetAvailable = true;
            // A UID missing from UidDevType is converted as device type 0.
            dpi.OutputConnector = ConvDevTypeToGeneric(UidDevType.TryGetValue(uid, out devType) ? devType : 0);
            return dpi;
        }

        private DisplayPathInfo NewDisplayPathInfo(IGFX_DISPLAY_CONFIG_DATA cfg, uint sourceId)
        {
            DisplayPathInfo dpi = NewDisplayPathInfo(cfg.dwDisplayUID);
            dpi.SourceID = sourceId;
            dpi.SourceMode = new SourceModeInfo(cfg.Resolution.dwHzRes, cfg.Resolution.dwVtRes,
                                                ConvBPPToGeneric(cfg.Resolution.dwBPP),
                                                new PointL(cfg.Position.iLeft, cfg.Position.iTop));
            // CUI reports whole hertz, so the rate is stored as n/1.
            dpi.RefreshRate = new Rational(cfg.Resolution.dwRR, 1);
            // Only the low two bits of the orientation are added to Rotate0: 0 gives Rotate0, 1
            // gives Rotate90 and 3 gives Rotate270.
            dpi.Rotation = Rotation.Rotate0 + (int)(cfg.dwOrientation & 0x03);
            return dpi;
        }

        private IGFX_DISPLAY_CONFIG_DATA NewDisplayConfigData(DisplayPathInfo path)
        {
            IGFX_DISPLAY_CONFIG_DATA cfg = new IGFX_DISPLAY_CONFIG_DATA();
            cfg.dwDisplayUID = path.TargetID;
            cfg.Resolution.dwHzRes = path.SourceMode.Width;
            cfg.Resolution.dwVtRes = path.SourceMode.Height;
            // Fractional rates are rounded to whole hertz; for example, 60000/1001 ≈ 59.94 becomes
            // 60. A zero denominator yields 0.
            cfg.Resolution.dwRR = (path.RefreshRate.Denominator != 0)
                ? (uint)Math.Round((double)path.RefreshRate.Numerator / path.RefreshRate.Denominator) : 0;
            // Formats other than 8, 16 and 24 bpp are sent as 32.
            cfg.Resolution.dwBPP = ConvBPPToIntel(path.SourceMode.PixelFormat);
            cfg.Position.iLeft = path.SourceMode.Position.X;
            cfg.Position.iTop = path.SourceMode.Position.Y;
            // Right and bottom are position plus size; for example, X 1920 with width 1280 gives
            // iRight 3200.
            cfg.Position.iRight = path.SourceMode.Position.X + (int)path.SourceMode.Width;
            cfg.Position.iBottom = path.SourceMode.Position.Y + (int)path.SourceMode.Height;
            // Inverse of the mapping in NewDisplayPathInfo: Rotate90 gives 1 and Rotate270 gives
            // 3, while Idintify and Rotate0 both give 0.
            cfg.dwOrientation = (path.Rotation > Rotation.Rotate0) ? (uint)(path.Rotation - Rotation.Rotate0) : 0;
            return cfg;
        }

        private static IGFX_BUS_INFO NewBusInfo(DisplayPathInfo path, uint opType, uint address, uint subaddress, int size)
        {
            IGFX_BUS_INFO bus = new IGFX_BUS_INFO();
            bus.dwDeviceUID = path.TargetID;
            bus.dwOpType = opType;
            bus.dwSize = (uint)size;
            bus.dwAddress = address;
            bus.dwSubAddress = subaddress;
            // Requests always go over the DDC bus.
            bus.byBusType = IGFX.IGFX_BUS_DDC;
            // Allocated at the full IGFX_MAX_BUS_BUFSIZE because the inline array must match
            // SizeConst; dwSize says how much is used.
            bus.Data = new byte[IGFX.IGFX_MAX_BUS_BUFSIZE];
            return bus;
        }

        private static IGFX_AUX_INFO NewAuxInfo(DisplayPathInfo path, uint opType, uint address, int size)
        {
            IGFX_AUX_INFO aux = new IGFX_AUX_INFO();
            aux.dwDeviceUID = path.TargetID;
            aux.dwOpType = opType;
            aux.dwSize = (uint)size;
            aux.dwAddress = address;
            // Allocated at the full 16 bytes for the same marshaling reason as the bus buffer.
            aux.Data = new byte[IGFX.IGFX_MAX_AUX_BUFSIZE];
            return aux;
        }

        private static IGFX_DESKTOP_GAMMA_ARGS NewDesktopGammaArgs(DisplayPathInfo path)
        {
            IGFX_DESKTOP_GAMMA_ARGS args = new IGFX_DESKTOP_GAMMA_ARGS();
            args.dwDeviceUID = path.TargetID;
            // Every gamma request carries this flag, which is why gamma values are scaled by 100
            // in both directions.
            args.dwFlags = IGFX.IGFX_DOUBLE_PRESISION_GAMMA;
            args.lGammaValues = new int[9];
            return args;
        }

        /********************
        設定するパス (プライマリ (0,0) が先頭) と、その構成
         ********************/
        private static List<DisplayPathInfo> GetActivePaths(DisplayItem item, out Topology topology)
        {
            List<DisplayPathInfo> active = new List<DisplayPathInfo>();
            foreach (DisplayPathInfo path in item)
            {
                // Paths with an invalid source ID are not part of the wanted configuration.
                if (path.SourceID == DisplayPathInfo.InvalidSourceID)
                {
                    continue;
                }
                // A path at (0,0) is moved to the front to become the primary. If several sit at
                // (0,0), the last one seen ends up first. Paths without a SourceMode go to the
                // back.
                if (path.SourceMode != null && path.SourceMode.Position.X == 0 && path.SourceMode.Position.Y == 0)
                {
                    active.Insert(0, path);
                }
                else
                {
                    active.Add(path);
                }
            }

            topology = item.TopologyId;
            // Zero or one path always means Single, whatever the item says.
            if (active.Count <= 1)
            {
                topology = Topology.Single;
            }
            else if (topology != Topology.Twin && topology != Topology.Zoom && topology != Topology.Clone && topology != Topology.Extend)
            {
                // Other topologies are derived from the first two paths. A shared source gives
                // Clone (source IDs 0 and 0), while different sources give Extend (0 and 1).
                topology = (active[0].SourceID == active[1].SourceID) ? Topology.Clone : Topology.Extend;
            }
            return active;
        }

        private static ColorFormat ConvBPPToGeneric(uint bpp)
        {
            // Depths other than 8, 16, 24 and 32 map to Unknown.
            switch (bpp)
            {
                case 8: return ColorFormat._8bpp;
                case 16: return ColorFormat._16bpp;
                case 24: return ColorFormat._24bpp;
                case 32: return ColorFormat._32bpp;
                default: return ColorFormat.Unknown;
            }
        }

        private static uint ConvBPPToIntel(ColorFormat format)
        {
            switch (format)
            {
                case ColorFormat._8bpp: return 8;
                case ColorFormat._16bpp: return 16;
                case ColorFormat._24bpp: return 24;
                // Unknown and _32bpp both become 32, so a depth read as Unknown is written back as
                // 32.
                default: return 32;
            }
        }
    }
}
