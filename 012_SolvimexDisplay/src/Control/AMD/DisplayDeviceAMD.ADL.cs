/*
 * Drives displays on AMD adapters through ADL: the constructor loads the library, resolves each
 * entry point into a delegate field, starts ADL with an AllocHGlobal-backed allocator, and marks
 * the device supported only when at least one present adapter answers. The overrides read display
 * maps, connected displays, EDID, colour ranges and source counts, and set the power state;
 * SetCurrentDisplay and SetRegamma write display maps and gamma ramps. Displays are identified by
 * their logical adapter and logical display index, and arrays that ADL allocates through the
 * callback are freed here with Marshal.FreeHGlobal. FinalizeResources destroys ADL, sets
 * isSupported false and nulls every delegate, so later calls stop at their NotSupport guards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.Color;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Control.AMD.ADL;
using Solvimex.Display.DataType;
using Solvimex.Display.NativeAPIInterface;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.AMD
{
    /// <summary>
    /// <para>Implementation class of AMD: the part that drives the ADL library.</para>
    /// </summary>
    internal partial class DisplayDeviceAMD
    {
        //--------------------------------------------
        // ADL functions
        //--------------------------------------------
        private ADL_Main_Control_Create ADL_Main_Control_Create;
        /// <summary>
        /// A delegate field stays null when its export is missing, and FinalizeResources nulls all
        /// of them; methods test the optional ones for null before invoking.
        /// </summary>
        private ADL_Main_Control_Destroy ADL_Main_Control_Destroy;
        private ADL_Adapter_NumberOfAdapters_Get ADL_Adapter_NumberOfAdapters_Get;
        private ADL_Adapter_AdapterInfo_Get ADL_Adapter_AdapterInfo_Get;
        private ADL_Adapter_NumberOfActivatableSources_Get ADL_Adapter_NumberOfActivatableSources_Get;
        private ADL_Display_DisplayInfo_Get ADL_Display_DisplayInfo_Get;
        private ADL_Display_DisplayMapConfig_Get ADL_Display_DisplayMapConfig_Get;
        private ADL_Display_DisplayMapConfig_Set ADL_Display_DisplayMapConfig_Set;
        private ADL_Display_EdidData_Get ADL_Display_EdidData_Get;
        private ADL_Display_Color_Get ADL_Display_Color_Get;
        private ADL_Display_ColorCaps_Get ADL_Display_ColorCaps_Get;
        private ADL_Display_Regamma_Set ADL_Display_Regamma_Set;
        private ADL_Display_MonitorPowerState_Set ADL_Display_MonitorPowerState_Set;

        /// <summary>
        /// <para>Memory allocation callback given to ADL_Main_Control_Create (kept alive for the library).</para>
        /// </summary>
        private static readonly ADL_Main_Memory_Alloc ADLMemoryAlloc = new ADL_Main_Memory_Alloc(Marshal.AllocHGlobal);

        /// <summary>
        /// <para>ADL_Main_Control_Create has succeeded.</para>
        /// </summary>
        private bool isADLCreated;

        //--------------------------------------------
        // Constructor
        //--------------------------------------------
        /// <summary>
        /// <para>Load ADL and initialize it; supported when an AMD adapter answers.</para>
        /// </summary>
        public DisplayDeviceAMD()
        {
            this.gpuType = GPUType.AMD;
            this.myconConversion = new ItemConversion();
            this.NowOSType = WorkAroundFramework.GetNowOS();

            try
            {
                // If the first library does not load, the second one is tried; when neither loads,
                // hADLApi stays IntPtr.Zero.
                this.hADLApi = nativeWindows.LoadLibrary("atiadlxx.dll");
                if (this.hADLApi == IntPtr.Zero)
                {
                    // 32bit application on 64bit OS
                    this.hADLApi = nativeWindows.LoadLibrary("atiadlxy.dll");
                }
                // Returning inside the try leaves the constructor at once, so the cleanup at its
                // end does not run here, because nothing has been created yet.
                if (this.hADLApi == IntPtr.Zero)
                    return;

                ADL_Main_Control_Create = GetADLFunction<ADL_Main_Control_Create>("ADL_Main_Control_Create");
                ADL_Main_Control_Destroy = GetADLFunction<ADL_Main_Control_Destroy>("ADL_Main_Control_Destroy");
                ADL_Adapter_NumberOfAdapters_Get = GetADLFunction<ADL_Adapter_NumberOfAdapters_Get>("ADL_Adapter_NumberOfAdapters_Get");
                ADL_Adapter_AdapterInfo_Get = GetADLFunction<ADL_Adapter_AdapterInfo_Get>("ADL_Adapter_AdapterInfo_Get");
                ADL_Adapter_NumberOfActivatableSources_Get = GetADLFunction<ADL_Adapter_NumberOfActivatableSources_Get>("ADL_Adapter_NumberOfActivatableSources_Get");
                ADL_Display_DisplayInfo_Get = GetADLFunction<ADL_Display_DisplayInfo_Get>("ADL_Display_DisplayInfo_Get");
                ADL_Display_DisplayMapConfig_Get = GetADLFunction<ADL_Display_DisplayMapConfig_Get>("ADL_Display_DisplayMapConfig_Get");
                ADL_Display_DisplayMapConfig_Set = GetADLFunction<ADL_Display_DisplayMapConfig_Set>("ADL_Display_DisplayMapConfig_Set");
                ADL_Display_EdidData_Get = GetADLFunction<ADL_Display_EdidData_Get>("ADL_Display_EdidData_Get");
                ADL_Display_Color_Get = GetADLFunction<ADL_Display_Color_Get>("ADL_Display_Color_Get");
                ADL_Display_ColorCaps_Get = GetADLFunction<ADL_Display_ColorCaps_Get>("ADL_Display_ColorCaps_Get");
                ADL_Display_Regamma_Set = GetADLFunction<ADL_Display_Regamma_Set>("ADL_Display_Regamma_Set");
                ADL_Display_MonitorPowerState_Set = GetADLFunction<ADL_Display_MonitorPowerState_Set>("ADL_Display_MonitorPowerState_Set");

                // Only these four exports are required; short-circuit evaluation means Create is
                // called only when all four exist, and the other exports are checked when they are
                // used.
                if (ADL_Main_Control_Create != null && ADL_Adapter_NumberOfAdapters_Get != null &&
                    ADL_Adapter_AdapterInfo_Get != null && ADL_Display_DisplayInfo_Get != null &&
                    ADL_Main_Control_Create(ADLMemoryAlloc, 1) == ADLDefines.ADL_OK)
                {
                    this.isADLCreated = true;
                    // Supported means ADL started and reported at least one adapter with iPresent
                    // nonzero.
                    this.isSupported = (GetAdapters().Count > 0);
                }
            }
            catch (Exception)
            {
                // Any exception while resolving exports or calling ADL leaves the device
                // unsupported.
                this.isSupported = false;
            }

            // When ADL started but found no adapters, FinalizeResources still calls Destroy,
            // because isADLCreated is already true.
            if (!this.isSupported)
            {
                FinalizeResources();
            }
        }

        //--------------------------------------------
        // Override Member
        //--------------------------------------------
        /// <summary>
        /// <para>Get current path/mode set from the display maps of ADL (Implements CallGetCurrentDisplay in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            int numMaps = 0;
            int numTargets = 0;
            IntPtr maps;
            IntPtr targets;

            if (!this.isSupported || ADL_Display_DisplayMapConfig_Get == null)
                return DisplayErrorCode.NotSupport;

            // Passes -1 rather than a specific adapter index, and requests GPU info; on failure it
            // returns before the finally block, so nothing is freed.
            if (ADL_Display_DisplayMapConfig_Get(-1, ref numMaps, out maps, ref numTargets, out targets,
                                                 ADLDefines.ADL_DISPLAY_DISPLAYMAP_OPTION_GPUINFO) != ADLDefines.ADL_OK)
                return DisplayErrorCode.Fail;

            try
            {
                ADLDisplayMap[] mapArray = PtrToArray<ADLDisplayMap>(maps, numMaps);
                List<ADLDisplayInfo> displays = GetDisplays();

                // For each target, every map whose index matches yields one path, and SourceID is
                // the map's position i; with maps of index 0 and 1 and targets pointing to 0, 1
                // and 0, three paths come out with SourceIDs 0, 1 and 0.
                foreach (ADLDisplayTarget target in PtrToArray<ADLDisplayTarget>(targets, numTargets))
                {
                    for (int i = 0; i < mapArray.Length; i++)
                    {
                        if (mapArray[i].iDisplayMapIndex != target.iDisplayMapIndex)
                            continue;

                        ADLMode mode = mapArray[i].displayMode;
                        // The connector and name are filled in only when the target is among the
                        // connected displays; otherwise the connector is Unknown.
                        DisplayPathInfo dpi = NewDisplayPathInfo(target.displayID, displays);
                        dpi.SourceID = (uint)i;
                        dpi.SourceMode = new SourceModeInfo((uint)mode.iXRes, (uint)mode.iYRes,
                                                            ConvColourDepthToGeneric(mode.iColourDepth),
                                                            new PointL(mode.iXPos, mode.iYPos));
                        dpi.RefreshRate = new Rational(mode.fRefreshRate);
                        dpi.Rotation = ConvOrientationToGeneric(mode.iOrientation);
                        item.Add(dpi);
                    }
                }
            }
            finally
            {
                // Both arrays were allocated through ADLMemoryAlloc (AllocHGlobal), so FreeHGlobal
                // releases them, and the finally block frees them even if conversion throws.
                Marshal.FreeHGlobal(maps);
                Marshal.FreeHGlobal(targets);
            }

            item.IsUseNativeMethod = true;
            // The topology is computed only after every path has been added, because it is derived
            // from the whole item.
            item.TopologyId = DisplayDeviceBase.CalcTopology(item);
            flag = flag | DisplayProcFlag.GetDevice | DisplayProcFlag.GetResolution;

            // Success requires at least one target that matched a map.
            return (item.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Get all connected displays (Implements CallGetAllDisplayPaths in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            List<ADLDisplayInfo> displays = GetDisplays();
            foreach (ADLDisplayInfo d in displays)
            {
                // Each connected display becomes one path without a source, because
                // NewDisplayPathInfo sets InvalidSourceID.
                item.Add(NewDisplayPathInfo(d.displayID, displays));
            }

            if (item.Count == 0)
                return DisplayErrorCode.Fail;

            item.IsUseNativeMethod = true;
            // The paths are sorted before conversion, so the conversion sees them in index order.
            item.Sort(GetComparerForIndexing());
            myconConversion.Convert(gpuType, ref item);

            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Queries the keys of the stored items whose displays are all connected (Implements CallGetAvailableDisplays in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<String> keys)
        {
            return GetConnectedItemKeys(queryMultiPath, ref keys);
        }

        /// <summary>
        /// <para>Get Monitor EDID via ADL (Implements CallGetEDID in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            // A path whose adapter path does not carry the AMD signature gives a negative index,
            // and the method returns NotSupport.
            int adapter = GetAdapterDevicePath(path.AdapterDevicePath, AMDSignature);

            if (!this.isSupported || ADL_Display_EdidData_Get == null || adapter < 0)
                return DisplayErrorCode.NotSupport;

            // block 0, then its extension blocks (byte 126 of block 0)
            int blocks = 1;
            // blocks starts at 1 and is raised after block 0, but at most three blocks (0, 1, 2)
            // are read; for example, byte 126 = 1 reads blocks 0 and 1, and byte 126 = 5 still
            // stops after block 2.
            for (int block = 0; block < blocks && block < 3; block++)
            {
                ADLDisplayEDIDData data = new ADLDisplayEDIDData();
                // ADL is told the managed struct's marshalled size, and the block to return goes
                // in iBlockIndex.
                data.iSize = Marshal.SizeOf(typeof(ADLDisplayEDIDData));
                data.iBlockIndex = block;
                data.cEDIDData = new byte[ADLDefines.ADL_MAX_EDIDDATA_SIZE];
                data.iReserved = new int[4];
                // A failing or empty block ends the loop, keeping the bytes already appended;
                // bytes go onto the caller's list, which is not cleared first.
                if (ADL_Display_EdidData_Get(adapter, (int)path.TargetID, ref data) != ADLDefines.ADL_OK ||
                    data.iEDIDSize <= 0)
                {
                    break;
                }
                // At most 128 bytes are taken per block even though the buffer holds 256; an
                // iEDIDSize of 256 copies 128.
                int size = Math.Min(data.iEDIDSize, 128);
                for (int i = 0; i < size; i++)
                {
                    edid.Add(data.cEDIDData[i]);
                }
                // The extension count is read only from a full 128-byte block 0; a shorter block 0
                // leaves blocks at 1.
                if (block == 0 && size == 128)
                {
                    blocks = 1 + data.cEDIDData[126];
                }
            }

            return (edid.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Get brightness/ contrast/ saturation/ hue of the display (Implements CallGetColor in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetColor(ref DisplayPathInfo path)
        {
            int adapter = GetAdapterDevicePath(path.AdapterDevicePath, AMDSignature);
            int caps = 0;
            int valids = 0;

            if (!this.isSupported || ADL_Display_Color_Get == null || ADL_Display_ColorCaps_Get == null || adapter < 0)
                return DisplayErrorCode.NotSupport;

            // Failing to read the caps returns Fail before any colour is queried.
            if (ADL_Display_ColorCaps_Get(adapter, (int)path.TargetID, ref caps, ref valids) != ADLDefines.ADL_OK)
                return DisplayErrorCode.Fail;

            // ADL has no gamma: the display keeps the default gamma (and its range) of the colour editor
            ColorsData colors = new ColorsData(new GammaData(ColorData.FromColorParam(ColorParam.Gamma)));
            // Collects a ColorParam flag for each value that was read, and these flags become the
            // colours' caps.
            ColorParam got = 0;
            ColorData data;
            // Each value is read only if its bit is in caps & valids; with caps 3 and valids 1 the
            // mask is 1, so only brightness is read.
            if (GetADLColor(adapter, (int)path.TargetID, caps & valids, ADLDefines.ADL_DISPLAY_COLOR_BRIGHTNESS, out data))
            {
                colors.White.Brightness = data;
                got |= ColorParam.Brightness;
            }
            if (GetADLColor(adapter, (int)path.TargetID, caps & valids, ADLDefines.ADL_DISPLAY_COLOR_CONTRAST, out data))
            {
                colors.White.Contrast = data;
                got |= ColorParam.Contrast;
            }
            if (GetADLColor(adapter, (int)path.TargetID, caps & valids, ADLDefines.ADL_DISPLAY_COLOR_SATURATION, out data))
            {
                colors.Saturation = data;
                got |= ColorParam.Saturation;
            }
            if (GetADLColor(adapter, (int)path.TargetID, caps & valids, ADLDefines.ADL_DISPLAY_COLOR_HUE, out data))
            {
                colors.Hue = data;
                got |= ColorParam.Hue;
            }

            // When nothing could be read, the path's colours are left unchanged.
            if (got == 0)
                return DisplayErrorCode.Fail;

            colors.SyncWhiteToRGB();
            colors.SetCapsColorChannel(ColorChannel.White);
            colors.SetCapsColorParam(got);
            // The path receives the new colours only after the read values and caps have been
            // applied to them.
            path.TargetMode.Colors = colors;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>The number of sources the adapter can activate at once (Implements CallGetSupportedMultiMonitorsCount in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            int num = 0;
            IntPtr sources;

            if (!this.isSupported || ADL_Adapter_NumberOfActivatableSources_Get == null)
                return DisplayErrorCode.NotSupport;

            // Counts the sources of the first present adapter only, and relies on at least one
            // being present, as the constructor found when it set isSupported.
            List<AdapterInfo> adapters = GetAdapters();
            if (ADL_Adapter_NumberOfActivatableSources_Get(adapters[0].iAdapterIndex, ref num, out sources) != ADLDefines.ADL_OK)
                return DisplayErrorCode.Fail;
            // Only the count is kept; the sources array ADL allocated is freed at once.
            Marshal.FreeHGlobal(sources);

            count = num;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Is need to call native API before? (Implements CallIsNeedNativeAPI in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Set the monitor power state through ADL (Implements CallSetMonitorPowerState in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            int adapter = GetAdapterDevicePath(path.AdapterDevicePath, AMDSignature);

            if (!this.isSupported || ADL_Display_MonitorPowerState_Set == null || adapter < 0)
                return DisplayErrorCode.NotSupport;

            // Any state other than ON is sent as the OFF code.
            int adlState = (state == PowerState.ON) ? ADLDefines.ADL_Display_MonitorPowerState_ON
                                                    : ADLDefines.ADL_Display_MonitorPowerState_OFF;
            return (ADL_Display_MonitorPowerState_Set(adapter, (int)path.TargetID, adlState) == ADLDefines.ADL_OK)
                   ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        //--------------------------------------------
        // Proprietary Member (Non-Override)
        //--------------------------------------------
        /// <summary>
        /// <para>Set the display maps of ADL: one map for each source of the item, its paths as the targets.</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <param name="flag">SetDevice and SetResolution are added when applied.</param>
        /// <returns>success, error, fail</returns>
        private DisplayErrorCode SetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!this.isSupported || ADL_Display_DisplayMapConfig_Set == null)
                return DisplayErrorCode.NotSupport;

            List<ADLDisplayInfo> displays = GetDisplays();
            List<uint> sources = new List<uint>();
            List<ADLDisplayMap> maps = new List<ADLDisplayMap>();
            List<ADLDisplayTarget> targets = new List<ADLDisplayTarget>();
            // nextX is the largest right edge of the sources placed so far, and it is where the
            // next source without a resolution is put.
            int nextX = 0;

            foreach (DisplayPathInfo path in item)
            {
                // Paths without a source are not part of any map.
                if (path.SourceID == DisplayPathInfo.InvalidSourceID)
                    continue;

                int adapter = GetAdapterDevicePath(path.AdapterDevicePath, AMDSignature);
                // Every path with a source must match a connected display by adapter and target; a
                // single miss fails the whole call before anything is applied.
                int d = displays.FindIndex(x => x.displayID.iDisplayLogicalAdapterIndex == adapter &&
                                                x.displayID.iDisplayLogicalIndex == (int)path.TargetID);
                if (d < 0)
                    return DisplayErrorCode.Fail;

                // The position of the SourceID in sources is its map index; with SourceIDs 3, 3,
                // 5, map 0 gets two targets starting at target 0, and map 1 gets one target
                // starting at target 2.
                int mapIndex = sources.IndexOf(path.SourceID);
                if (mapIndex < 0)
                {
                    mapIndex = sources.Count;
                    sources.Add(path.SourceID);

                    // 解像度の無いパスは、モニタの推奨モードを右に並べる
                    SourceModeInfo sm = path.SourceMode;
                    Rational rr = path.RefreshRate;
                    // A missing or zero-sized source mode is replaced by the monitor's preferred
                    // mode, at 32 bpp, placed at (nextX, 0) with its vertical sync frequency.
                    if (sm == null || sm.Width == 0 || sm.Height == 0)
                    {
                        TargetModeInfo tm = new TargetModeInfo();
                        if (CallGetPreferredMode(path, ref tm) != DisplayErrorCode.Success)
                            return DisplayErrorCode.Fail;
                        sm = new SourceModeInfo(tm.ActiveSize.X, tm.ActiveSize.Y, ColorFormat._32bpp, new PointL(nextX, 0));
                        rr = tm.vSyncFreq;
                    }
                    // Sized sources also raise nextX; for a source at x 0 that is 1920 wide, the
                    // next unsized source starts at 1920.
                    nextX = Math.Max(nextX, sm.Position.X + (int)sm.Width);

                    ADLDisplayMap map = new ADLDisplayMap();
                    map.iDisplayMapIndex = mapIndex;
                    map.displayMode.iAdapterIndex = adapter;
                    // The map's mode uses the display of the first path that introduced this
                    // source.
                    map.displayMode.displayID = displays[d].displayID;
                    map.displayMode.iXPos = sm.Position.X;
                    map.displayMode.iYPos = sm.Position.Y;
                    map.displayMode.iXRes = (int)sm.Width;
                    map.displayMode.iYRes = (int)sm.Height;
                    map.displayMode.iColourDepth = ConvColourDepthToADL(sm.PixelFormat);
                    // The rational refresh rate becomes a float, so 60000/1001 gives about 59.94;
                    // a zero denominator gives 0.
                    map.displayMode.fRefreshRate = (rr.Denominator != 0) ? (float)rr.Numerator / rr.Denominator : 0f;
                    map.displayMode.iOrientation = ConvOrientationToADL(path.Rotation);
                    // The map's first target index is the count of targets before this path's
                    // target is appended below, so it points at that target.
                    map.iFirstDisplayTargetArrayIndex = targets.Count;
                    maps.Add(map);
                }

                ADLDisplayTarget target = new ADLDisplayTarget();
                target.displayID = displays[d].displayID;
                target.iDisplayMapIndex = mapIndex;
                targets.Add(target);

                // List indexing returns a copy of the struct, so the incremented count has to be
                // written back.
                ADLDisplayMap m = maps[mapIndex];
                m.iNumDisplayTarget++;
                maps[mapIndex] = m;
            }

            if (maps.Count == 0)
                return DisplayErrorCode.Fail;

            // All maps and targets go to ADL in one call with adapter index -1.
            if (ADL_Display_DisplayMapConfig_Set(-1, maps.Count, maps.ToArray(), targets.Count, targets.ToArray()) != ADLDefines.ADL_OK)
                return DisplayErrorCode.Fail;

            // The flags are added only after ADL accepted the configuration.
            flag = flag | DisplayProcFlag.SetDevice | DisplayProcFlag.SetResolution;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Set the gamma ramp of the display through ADL_Display_Regamma_Set: the path's gamma table, else the ramp of its colors.</para>
        /// </summary>
        /// <param name="adapter">ADL adapter index of the path.</param>
        /// <param name="path">display path information that has the gamma ramp.</param>
        /// <returns>success, error, fail</returns>
        private DisplayErrorCode SetRegamma(int adapter, DisplayPathInfo path)
        {
            if (ADL_Display_Regamma_Set == null || adapter < 0)
                return DisplayErrorCode.NotSupport;

            // Builds one 256-entry ramp per channel from the path's target mode.
            ushort[][] channels = GammaRampUInt16.GetGammaRamps(path.TargetMode, ADLDefines.ADL_GAMMA_RAMP_SIZE);

            ADLRegamma regamma = new ADLRegamma();
            regamma.Feature = ADLDefines.ADL_USE_GAMMA_RAMP;
            regamma.gamma = new ushort[ADLDefines.ADL_GAMMA_RAMP_SIZE * 3];
            regamma.coefficients = new int[12];
            for (int ch = 0; ch < 3; ch++)
            {
                // Every channel must exist with exactly 256 entries; otherwise the method returns
                // Fail before anything reaches ADL.
                if (channels[ch] == null || channels[ch].Length != ADLDefines.ADL_GAMMA_RAMP_SIZE)
                    return DisplayErrorCode.Fail;
                // Channel ch is copied into regamma.gamma at offset ch*256, so the three channels
                // lie end to end.
                Array.Copy(channels[ch], 0, regamma.gamma, ch * ADLDefines.ADL_GAMMA_RAMP_SIZE, ADLDefines.ADL_GAMMA_RAMP_SIZE);
            }

            return (ADL_Display_Regamma_Set(adapter, (int)path.TargetID, ref regamma) == ADLDefines.ADL_OK)
                   ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Releases ADL (Dispose).</para>
        /// </summary>
        private void DisposeResources()
        {
            // ADL is released first, then the conversion object is disposed and cleared so that a
            // second call skips it.
            FinalizeResources();
            if (this.myconConversion != null)
            {
                this.myconConversion.Dispose();
                this.myconConversion = null;
            }
        }

        /// <summary>
        /// <para>Releases ADL and the library (Dispose and finalizer).</para>
        /// </summary>
        private void FinalizeResources()
        {
            // Destroy is called only if Create succeeded; clearing isADLCreated afterwards keeps a
            // repeated call from calling it again.
            if (this.isADLCreated && ADL_Main_Control_Destroy != null)
            {
                ADL_Main_Control_Destroy();
            }
            this.isADLCreated = false;
            this.isSupported = false;

            // Every delegate is nulled before FreeADLFunctions runs, so nothing can call through
            // them afterwards, and the null checks in the methods return NotSupport.
            ADL_Main_Control_Create = null;
            ADL_Main_Control_Destroy = null;
            ADL_Adapter_NumberOfAdapters_Get = null;
            ADL_Adapter_AdapterInfo_Get = null;
            ADL_Adapter_NumberOfActivatableSources_Get = null;
            ADL_Display_DisplayInfo_Get = null;
            ADL_Display_DisplayMapConfig_Get = null;
            ADL_Display_DisplayMapConfig_Set = null;
            ADL_Display_EdidData_Get = null;
            ADL_Display_Color_Get = null;
            ADL_Display_ColorCaps_Get = null;
            ADL_Display_Regamma_Set = null;
            ADL_Display_MonitorPowerState_Set = null;

            FreeADLFunctions();
        }

        /// <summary>
        /// <para>Get an ADL function from the library, null if it has none.</para>
        /// </summary>
        private T GetADLFunction<T>(string name) where T : class
        {
            // A missing export gives IntPtr.Zero, and the method returns null instead of a
            // delegate.
            IntPtr proc = nativeWindows.GetProcAddress(this.hADLApi, name);
            if (proc == IntPtr.Zero)
                return null;
            return Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
        }

        /// <summary>
        /// <para>Copy an array that ADL allocated with the callback.</para>
        /// </summary>
        private static T[] PtrToArray<T>(IntPtr p, int count)
        {
            // A zero pointer or a negative count gives an empty array, so callers can loop over
            // the result without checks.
            T[] result = new T[(p == IntPtr.Zero || count < 0) ? 0 : count];
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < result.Length; i++)
            {
                // Element i is read at p plus i times the struct size, computed in 64 bits; with a
                // 16-byte struct, element 3 starts at offset 48.
                result[i] = (T)Marshal.PtrToStructure(new IntPtr(p.ToInt64() + (long)i * size), typeof(T));
            }
            return result;
        }

        /// <summary>
        /// <para>The present adapters of ADL.</para>
        /// </summary>
        private List<AdapterInfo> GetAdapters()
        {
            List<AdapterInfo> result = new List<AdapterInfo>();
            int num = 0;

            if (ADL_Adapter_NumberOfAdapters_Get(ref num) != ADLDefines.ADL_OK || num <= 0)
                return result;

            int size = Marshal.SizeOf(typeof(AdapterInfo));
            // The buffer is sized from the adapter count and the marshalled struct size; the
            // finally block frees it even when the info call fails.
            IntPtr buffer = Marshal.AllocHGlobal(size * num);
            try
            {
                if (ADL_Adapter_AdapterInfo_Get(buffer, size * num) == ADLDefines.ADL_OK)
                {
                    foreach (AdapterInfo info in PtrToArray<AdapterInfo>(buffer, num))
                    {
                        // Adapters whose iPresent is zero are dropped.
                        if (info.iPresent != 0)
                            result.Add(info);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return result;
        }

        /// <summary>
        /// <para>The connected displays of all adapters, each once.</para>
        /// </summary>
        private List<ADLDisplayInfo> GetDisplays()
        {
            List<ADLDisplayInfo> result = new List<ADLDisplayInfo>();

            foreach (AdapterInfo adapter in GetAdapters())
            {
                int num = 0;
                IntPtr infos;
                // An adapter whose displays cannot be read is skipped rather than failing the
                // whole list.
                if (ADL_Display_DisplayInfo_Get(adapter.iAdapterIndex, ref num, out infos, 0) != ADLDefines.ADL_OK)
                    continue;
                try
                {
                    foreach (ADLDisplayInfo info in PtrToArray<ADLDisplayInfo>(infos, num))
                    {
                        if ((info.iDisplayInfoValue & ADLDefines.ADL_DISPLAY_DISPLAYINFO_DISPLAYCONNECTED) == 0)
                            continue;
                        // A display already in the list under the same logical adapter and index
                        // is skipped, so the first occurrence is kept.
                        if (result.Exists(x => x.displayID.iDisplayLogicalAdapterIndex == info.displayID.iDisplayLogicalAdapterIndex &&
                                               x.displayID.iDisplayLogicalIndex == info.displayID.iDisplayLogicalIndex))
                            continue;
                        result.Add(info);
                    }
                }
                finally
                {
                    // Each adapter's display array is freed in a finally block, because ADL
                    // allocated it through the callback.
                    Marshal.FreeHGlobal(infos);
                }
            }
            return result;
        }

        /// <summary>
        /// <para>A path of a display: adapter "AMDn", target the ADL display index.</para>
        /// </summary>
        private DisplayPathInfo NewDisplayPathInfo(ADLDisplayID id, List<ADLDisplayInfo> displays)
        {
            DisplayPathInfo dpi = new DisplayPathInfo();
            // The adapter path comes from the logical adapter index and the AMD signature, and the
            // target is the logical display index.
            dpi.AdapterDevicePath = MakeAdapterDevicePath(id.iDisplayLogicalAdapterIndex, AMDSignature);
            dpi.TargetID = (uint)id.iDisplayLogicalIndex;
            dpi.SourceID = DisplayPathInfo.InvalidSourceID;
            dpi.IsTargetAvailable = true;

            int d = displays.FindIndex(x => x.displayID.iDisplayLogicalAdapterIndex == id.iDisplayLogicalAdapterIndex &&
                                            x.displayID.iDisplayLogicalIndex == id.iDisplayLogicalIndex);
            // A display not found among the connected displays keeps an Unknown connector and no
            // display name.
            if (d >= 0)
            {
                dpi.OutputConnector = ConvDevTypeToGeneric((uint)displays[d].iDisplayConnector, (uint)displays[d].iDisplayType);
                dpi.OutputConnectorDisplayName = displays[d].strDisplayName;
            }
            else
            {
                dpi.OutputConnector = OutputTechnology.Unknown;
            }
            return dpi;
        }

        /// <summary>
        /// <para>One color value of the display through ADL_Display_Color_Get.</para>
        /// </summary>
        private bool GetADLColor(int adapter, int display, int supported, int colorType, out ColorData data)
        {
            int cur = 0, def = 0, min = 0, max = 0, step = 0;

            data = null;
            // A colour type whose bit is not in the supported mask returns false without calling
            // ADL.
            if ((supported & colorType) == 0)
                return false;
            if (ADL_Display_Color_Get(adapter, display, colorType, ref cur, ref def, ref min, ref max, ref step) != ADLDefines.ADL_OK)
                return false;
            // The current, default, minimum, maximum and step values go into the ColorData in
            // ADL's own units.
            data = new ColorData(cur, def, min, max, step);
            return true;
        }

        /// <summary>
        /// Depths other than 8, 16, 24 and 32 become ColorFormat.Unknown.
        /// </summary>
        private static ColorFormat ConvColourDepthToGeneric(int depth)
        {
            switch (depth)
            {
                case 8: return ColorFormat._8bpp;
                case 16: return ColorFormat._16bpp;
                case 24: return ColorFormat._24bpp;
                case 32: return ColorFormat._32bpp;
                default: return ColorFormat.Unknown;
            }
        }

        /// <summary>
        /// Unknown and any other format are sent as 32, so an unrecognised depth read from ADL
        /// comes back as 32 when written.
        /// </summary>
        private static int ConvColourDepthToADL(ColorFormat format)
        {
            switch (format)
            {
                case ColorFormat._8bpp: return 8;
                case ColorFormat._16bpp: return 16;
                case ColorFormat._24bpp: return 24;
                default: return 32;
            }
        }

        /// <summary>
        /// Orientation values other than 90, 180 and 270 become Rotate0.
        /// </summary>
        private static Rotation ConvOrientationToGeneric(int orientation)
        {
            switch (orientation)
            {
                case 90: return Rotation.Rotate90;
                case 180: return Rotation.Rotate180;
                case 270: return Rotation.Rotate270;
                default: return Rotation.Rotate0;
            }
        }

        /// <summary>
        /// Any rotation other than Rotate90, Rotate180 or Rotate270 is sent as 0.
        /// </summary>
        private static int ConvOrientationToADL(Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.Rotate90: return 90;
                case Rotation.Rotate180: return 180;
                case Rotation.Rotate270: return 270;
                default: return 0;
            }
        }
    }
}
