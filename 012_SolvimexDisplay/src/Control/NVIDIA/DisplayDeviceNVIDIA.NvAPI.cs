/*
 * Drives NVIDIA displays through the NvAPI library, which is loaded at construction and reached
 * only through function pointers returned by nvapi_QueryInterface. The constructor fills the
 * physical GPU handle array and ListGPUHandle with indices into it, and every later call maps an
 * adapter path built from such an index back to a handle. Reads walk the NVIDIA display handles
 * and their views, or each GPU's connected-output bitmask, producing one DisplayPathInfo per
 * single-bit output mask. Writes first run GetTargetView to gather one GPU's paths, their distinct
 * sources, a display handle and a view mode, then submit them with SetViewEx or SetView. If
 * support cannot be established, dfs drops every function pointer and frees the library.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;
using Solvimex.Display.NativeAPIInterface;

namespace Solvimex.Display.Control.NVIDIA
{
    /// <summary>
    /// NVIDIA: NvAPI (nvapi64.dll / nvapi.dll) を呼び出す部分。
    /// パスのアダプター名は "nv" + 物理GPUの番号、TargetID は NvAPI の出力マスク (1ビット)。
    /// </summary>
    internal partial class DisplayDeviceNVIDIA
    {
        // NvAPI のライブラリハンドル
        private IntPtr hNvAPILib;

        // NvAPI_EnumPhysicalGPUs で得た物理GPUのハンドル (ListGPUHandle はこの配列の番号)
        private IntPtr[] hPhysicalGpu;

        /// <summary>
        /// Function pointers resolved by ID in the constructor; Initialize, EnumPhysicalGPUs,
        /// EnumNvidiaDisplayHandle, GetPhysicalGPUsFromDisplay, GPU_GetConnectedOutputs and
        /// GetViewEx are required for support, while ConnectorInfo, EDID, SetViewEx and SetView may
        /// stay null and are checked where they are used.
        /// </summary>
        private NvAPI_Initialize NvAPI_Initialize;
        private NvAPI_EnumPhysicalGPUs NvAPI_EnumPhysicalGPUs;
        private NvAPI_EnumNvidiaDisplayHandle NvAPI_EnumNvidiaDisplayHandle;
        private NvAPI_GetPhysicalGPUsFromDisplay NvAPI_GetPhysicalGPUsFromDisplay;
        private NvAPI_GPU_GetConnectedOutputs NvAPI_GPU_GetConnectedOutputs;
        private NvAPI_GPU_GetConnectorInfo NvAPI_GPU_GetConnectorInfo;
        private NvAPI_GPU_GetEDID NvAPI_GPU_GetEDID;
        private NvAPI_GetViewEx NvAPI_GetViewEx;
        private NvAPI_SetViewEx NvAPI_SetViewEx;
        private NvAPI_SetView NvAPI_SetView;

        /// <summary>
        /// NvAPI を読み込んで初期化する。NVIDIAのGPUがあればサポート。
        /// </summary>
        public DisplayDeviceNVIDIA()
        {
            this.gpuType = GPUType.nVIDIA;
            this.ListGPUHandle = new List<uint>();

            try
            {
                // The pointer size selects the library matching the process bitness: an 8-byte
                // IntPtr loads nvapi64.dll, otherwise nvapi.dll.
                this.hNvAPILib = nativeWindows.LoadLibrary((IntPtr.Size == 8) ? "nvapi64.dll" : "nvapi.dll");
                // Only nvapi_QueryInterface is exported by name; a missing library or export
                // leaves qi zero, isSupported stays false and the cleanup below runs.
                IntPtr qi = (this.hNvAPILib != IntPtr.Zero) ? nativeWindows.GetProcAddress(this.hNvAPILib, "nvapi_QueryInterface") : IntPtr.Zero;
                if (qi != IntPtr.Zero)
                {
                    nvapi_QueryInterface query = (nvapi_QueryInterface)Marshal.GetDelegateForFunctionPointer(qi, typeof(nvapi_QueryInterface));

                    NvAPI_Initialize = GetNvAPIFunction<NvAPI_Initialize>(query, NvAPIDefines.ID_NvAPI_Initialize);
                    NvAPI_EnumPhysicalGPUs = GetNvAPIFunction<NvAPI_EnumPhysicalGPUs>(query, NvAPIDefines.ID_NvAPI_EnumPhysicalGPUs);
                    NvAPI_EnumNvidiaDisplayHandle = GetNvAPIFunction<NvAPI_EnumNvidiaDisplayHandle>(query, NvAPIDefines.ID_NvAPI_EnumNvidiaDisplayHandle);
                    NvAPI_GetPhysicalGPUsFromDisplay = GetNvAPIFunction<NvAPI_GetPhysicalGPUsFromDisplay>(query, NvAPIDefines.ID_NvAPI_GetPhysicalGPUsFromDisplay);
                    NvAPI_GPU_GetConnectedOutputs = GetNvAPIFunction<NvAPI_GPU_GetConnectedOutputs>(query, NvAPIDefines.ID_NvAPI_GPU_GetConnectedOutputs);
                    NvAPI_GPU_GetConnectorInfo = GetNvAPIFunction<NvAPI_GPU_GetConnectorInfo>(query, NvAPIDefines.ID_NvAPI_GPU_GetConnectorInfo);
                    NvAPI_GPU_GetEDID = GetNvAPIFunction<NvAPI_GPU_GetEDID>(query, NvAPIDefines.ID_NvAPI_GPU_GetEDID);
                    NvAPI_GetViewEx = GetNvAPIFunction<NvAPI_GetViewEx>(query, NvAPIDefines.ID_NvAPI_GetViewEx);
                    NvAPI_SetViewEx = GetNvAPIFunction<NvAPI_SetViewEx>(query, NvAPIDefines.ID_NvAPI_SetViewEx);
                    NvAPI_SetView = GetNvAPIFunction<NvAPI_SetView>(query, NvAPIDefines.ID_NvAPI_SetView);

                    // Because of short-circuit evaluation, NvAPI_Initialize is called only after
                    // all the required pointers were found, and support additionally requires it
                    // to return NVAPI_OK.
                    if (NvAPI_Initialize != null && NvAPI_EnumPhysicalGPUs != null && NvAPI_EnumNvidiaDisplayHandle != null &&
                        NvAPI_GetPhysicalGPUsFromDisplay != null && NvAPI_GPU_GetConnectedOutputs != null &&
                        NvAPI_GetViewEx != null && NvAPI_Initialize() == NvAPIDefines.NVAPI_OK)
                    {
                        uint count;
                        // The array is sized to the NvAPI maximum; only the first count entries
                        // are filled by EnumPhysicalGPUs.
                        this.hPhysicalGpu = new IntPtr[NvAPIDefines.NVAPI_MAX_PHYSICAL_GPUS];
                        if (NvAPI_EnumPhysicalGPUs(this.hPhysicalGpu, out count) == NvAPIDefines.NVAPI_OK)
                        {
                            // ListGPUHandle holds the indices 0..count-1 into hPhysicalGpu, not
                            // the handles themselves; for example, two GPUs give the list [0, 1].
                            for (uint i = 0; i < count; i++)
                            {
                                ListGPUHandle.Add(i);
                            }
                        }
                        // Support means at least one physical GPU was enumerated; a failed
                        // enumeration leaves the list empty and support off.
                        this.isSupported = (ListGPUHandle.Count > 0);
                    }
                }
            }
            catch (Exception)
            {
                this.isSupported = false;
            }

            if (!this.isSupported)
            {
                // Runs when any step above failed or threw, so the library and any resolved
                // pointers are not kept for an unsupported device.
                dfs();
            }
        }

        /// <summary>
        /// デストラクタ: NvAPI の関数とライブラリを解放する。
        /// </summary>
        private void dfs()
        {
            // Clears support first, so the Call methods and GetTargetView, which check
            // isSupported, return NotSupport or -1 afterwards instead of touching the freed
            // pointers.
            this.isSupported = false;
            NvAPI_Initialize = null;
            NvAPI_EnumPhysicalGPUs = null;
            NvAPI_EnumNvidiaDisplayHandle = null;
            NvAPI_GetPhysicalGPUsFromDisplay = null;
            NvAPI_GPU_GetConnectedOutputs = null;
            NvAPI_GPU_GetConnectorInfo = null;
            NvAPI_GPU_GetEDID = null;
            NvAPI_GetViewEx = null;
            NvAPI_SetViewEx = null;
            NvAPI_SetView = null;
            if (this.ListGPUHandle != null)
            {
                this.ListGPUHandle.Clear();
            }
            if (this.myconConversion != null)
            {
                this.myconConversion.Dispose();
                this.myconConversion = null;
            }
            // The library handle is freed last, after every delegate that points into it has been
            // dropped, and then zeroed so a second call does not free it again.
            if (this.hNvAPILib != IntPtr.Zero)
            {
                nativeWindows.FreeLibrary(this.hNvAPILib);
                this.hNvAPILib = IntPtr.Zero;
            }
        }

        /*********************
         現在の表示構成 (NvAPI_GetViewEx)
         *********************/
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            // Without support the delegate fields may be null, so this guard must come before any
            // NvAPI call.
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            IntPtr hDisplay;
            // Display handle indices are enumerated upward until NvAPI reports anything other than
            // NVAPI_OK, which ends the list.
            for (uint i = 0; NvAPI_EnumNvidiaDisplayHandle(i, out hDisplay) == NvAPIDefines.NVAPI_OK; i++)
            {
                int gpu = GetGPUIndexFromDisplay(hDisplay);
                // count starts at the array capacity and GetViewEx replaces it with the number of
                // paths it filled; the loop below also bounds k by the array length.
                NV_DISPLAY_PATH_INFO info = NewDisplayPathInfo();
                uint count = NvAPIDefines.NVAPI_ADVANCED_MAX_DISPLAY_PATH;
                int mode;
                // A display whose GPU is not in hPhysicalGpu, or whose view cannot be read, makes
                // the whole query fail at once, even if earlier displays were already added.
                if (gpu < 0 || NvAPI_GetViewEx(hDisplay, ref info, ref count, out mode) != NvAPIDefines.NVAPI_OK)
                {
                    return DisplayErrorCode.Fail;
                }

                for (int k = 0; k < count && k < info.path.Length; k++)
                {
                    NV_DISPLAY_PATH p = info.path[k];
                    string adapter = MakeAdapterDevicePath(gpu, NVSignature);
                    bool known = false;
                    foreach (DisplayPathInfo d in item)
                    {
                        // The same output can be reported under more than one display handle; an
                        // entry with the same adapter and output mask is kept only once, and a
                        // zero mask carries no output.
                        known |= (d.AdapterDevicePath == adapter && d.TargetID == p.deviceMask);
                    }
                    if (known || p.deviceMask == 0)
                    {
                        continue;
                    }

                    DisplayPathInfo dpi = NewPathInfo(gpu, p.deviceMask);
                    // DualViewでは出力ごとにソースが分かれる。Clone/Standardは表示ハンドルが1つのソース
                    dpi.SourceID = (mode == NvAPIDefines.NV_VIEW_MODE_DUALVIEW) ? p.sourceId : i;
                    dpi.SourceMode = new SourceModeInfo(p.width, p.height, ConvDepthToGeneric(p.depth), new PointL((int)p.posx, (int)p.posy));
                    dpi.RefreshRate = new Rational(p.refreshRate, 1);
                    // NvAPI rotation values 0 to 3 are mapped by adding one to the enum value, for
                    // example 1 becomes (Rotation)2; anything above 3 falls back to Rotate0.
                    dpi.Rotation = (p.rotation <= 3) ? (Rotation)(p.rotation + 1) : Rotation.Rotate0;
                    dpi.Scaling = ConvScalingToGeneric(p.scaling);
                    // Only bit 0 of the interlaced field is tested.
                    dpi.ScanLineOrdering = ((p.interlaced & 1) != 0) ? ScanlineOrdering.Interlaced : ScanlineOrdering.Progressive;
                    item.Add(dpi);
                }
            }

            // The topology ID is computed from the paths collected above, so it must follow the
            // loop.
            item.IsUseNativeMethod = true;
            item.TopologyId = DisplayDeviceBase.CalcTopology(item);
            flag = flag | DisplayProcFlag.GetDevice | DisplayProcFlag.GetResolution;

            return (item.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /*********************
         接続されている全ての出力 (NvAPI_GPU_GetConnectedOutputs)
         *********************/
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // A GPU whose connected outputs cannot be read is skipped rather than failing the
            // call.
            foreach (uint gpu in ListGPUHandle)
            {
                uint outputs;
                if (NvAPI_GPU_GetConnectedOutputs(hPhysicalGpu[gpu], out outputs) != NvAPIDefines.NVAPI_OK)
                {
                    continue;
                }
                // Every set bit becomes its own path whose TargetID is that single bit; for
                // example, outputs 0x5 yields two paths, with masks 0x1 and 0x4.
                for (int bit = 0; bit < 32; bit++)
                {
                    if ((outputs & (1u << bit)) != 0)
                    {
                        item.Add(NewPathInfo((int)gpu, 1u << bit));
                    }
                }
            }

            if (item.Count == 0)
            {
                return DisplayErrorCode.Fail;
            }

            // The list is sorted by the indexing comparer before the conversion step runs on the
            // complete set.
            item.IsUseNativeMethod = true;
            item.Sort(GetComparerForIndexing());
            myconConversion.Convert(gpuType, ref item);

            return DisplayErrorCode.Success;
        }

        /*********************
         利用できる表示 (保存されたアイテムの出力がすべて接続されているもの)
         *********************/
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            // Forwards to GetConnectedItemKeys; no NvAPI call is made here.
            return GetConnectedItemKeys(queryMultiPath, ref keys);
        }

        /*********************
         EDIDの取得 (NvAPI_GPU_GetEDID, 256バイトずつ)
         *********************/
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            // The GPU index is recovered from the "nv" adapter path; the Contains check below
            // rejects indices that are not in ListGPUHandle before hPhysicalGpu is indexed.
            int gpu = GetAdapterDevicePath(path.AdapterDevicePath, NVSignature);

            if (!isSupported || NvAPI_GPU_GetEDID == null || !ListGPUHandle.Contains((uint)gpu) || path.TargetID == 0)
            {
                return DisplayErrorCode.NotSupport;
            }

            NV_EDID_V3 data = new NV_EDID_V3();
            data.EDID_Data = new byte[NvAPIDefines.NV_EDID_DATA_SIZE];
            uint edidId = 0;
            int size;
            // The EDID is read in chunks at the running offset. Example with sizeofEDID 384 and a
            // chunk of 256: the first call at offset 0 copies 256 bytes, the second at offset 256
            // copies 128, and the loop stops at 384.
            do
            {
                // The version word is set again before every call in the loop.
                data.version = NvAPIDefines.MakeVersion(typeof(NV_EDID_V3), 3);
                data.offset = (uint)edid.Count;
                // edidId from the first chunk is kept; a later chunk with a different ID is not
                // part of the same EDID, so the partial data is cleared and the read fails.
                if (NvAPI_GPU_GetEDID(hPhysicalGpu[gpu], path.TargetID, ref data) != NvAPIDefines.NVAPI_OK ||
                    (edid.Count > 0 && data.edidId != edidId))
                {
                    edid.Clear();
                    return DisplayErrorCode.Fail;
                }
                edidId = data.edidId;
                // size is zero once the offset reaches the reported total, which also ends the
                // loop when the driver reports no data.
                size = (data.sizeofEDID > data.offset) ? (int)Math.Min(data.sizeofEDID - data.offset, (uint)NvAPIDefines.NV_EDID_DATA_SIZE) : 0;
                for (int i = 0; i < size; i++)
                {
                    edid.Add(data.EDID_Data[i]);
                }
            } while (size > 0 && data.sizeofEDID > edid.Count);

            return (edid.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// 出力と解像度を設定する (NvAPI_SetViewEx)。
        /// </summary>
        private DisplayErrorCode SetDisplayAll(DisplayItem item, ref DisplayProcFlag flag)
        {
            List<DisplayPathInfo> paths;
            List<uint> sources;
            IntPtr hDisplay;
            // The returned mode is negative when the item's paths do not all belong to one
            // supported GPU or no display handle was found for it.
            int mode = GetTargetView(item, out paths, out sources, out hDisplay);

            if (NvAPI_SetViewEx == null || mode < 0 || paths.Count > NvAPIDefines.NVAPI_ADVANCED_MAX_DISPLAY_PATH)
            {
                return DisplayErrorCode.NotSupport;
            }

            NV_DISPLAY_PATH_INFO info = NewDisplayPathInfo();
            // NewDisplayPathInfo sets count to the array capacity; here it is narrowed to the
            // number of paths actually sent.
            info.count = (uint)paths.Count;
            for (int k = 0; k < paths.Count; k++)
            {
                DisplayPathInfo path = paths[k];
                SourceModeInfo sm = path.SourceMode ?? new SourceModeInfo();
                info.path[k].deviceMask = path.TargetID;
                // sourceId is the position of the path's SourceID in the distinct source list; for
                // example, SourceIDs 3 and 5 are sent as 0 and 1.
                info.path[k].sourceId = (uint)sources.IndexOf(path.SourceID);
                // Index 0 is marked primary; GetTargetView moves any path whose source sits at the
                // origin to the front.
                info.path[k].bPrimary = (k == 0) ? 1u : 0u;
                info.path[k].connector = NvAPIDefines.NVAPI_GPU_CONNECTOR_UNKNOWN;
                info.path[k].width = sm.Width;
                info.path[k].height = sm.Height;
                info.path[k].depth = ConvColorFormatToDepth(sm.PixelFormat);
                // The generic rotation is sent as its distance from Rotate0; enum values below
                // Rotate0 are sent as 0.
                info.path[k].rotation = (path.Rotation >= Rotation.Rotate0) ? (uint)(path.Rotation - Rotation.Rotate0) : 0u;
                info.path[k].scaling = ConvScalingToNV(path.Scaling);
                // The rational rate is reduced by integer division; for example, 60000/1001 is
                // sent as 59, and a zero denominator is sent as 0.
                info.path[k].refreshRate = (path.RefreshRate.Denominator != 0) ? path.RefreshRate.Numerator / path.RefreshRate.Denominator : 0u;
                info.path[k].interlaced = (path.ScanLineOrdering == ScanlineOrdering.Interlaced) ? 1u : 0u;
                info.path[k].posx = (uint)sm.Position.X;
                info.path[k].posy = (uint)sm.Position.Y;
                info.path[k].flags = (sm.Position.X == 0 && sm.Position.Y == 0) ? 1u : 0u;  // bGDIPrimary
            }

            if (NvAPI_SetViewEx(hDisplay, ref info, mode) != NvAPIDefines.NVAPI_OK)
            {
                return DisplayErrorCode.Fail;
            }
            // Both device and resolution are flagged because SetViewEx applies the topology and
            // the mode together.
            flag = flag | DisplayProcFlag.SetDevice | DisplayProcFlag.SetResolution;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// 出力だけを設定する (NvAPI_SetView)。解像度は次のノードが設定する。
        /// </summary>
        private DisplayErrorCode SetDisplayDeviceOnly(DisplayItem item, ref DisplayProcFlag flag)
        {
            List<DisplayPathInfo> paths;
            List<uint> sources;
            IntPtr hDisplay;
            int mode = GetTargetView(item, out paths, out sources, out hDisplay);

            // Unlike SetDisplayAll, exceeding the target limit is reported as Fail, not
            // NotSupport.
            if (NvAPI_SetView == null || mode < 0)
            {
                return DisplayErrorCode.NotSupport;
            }
            if (paths.Count > NvAPIDefines.NVAPI_MAX_VIEW_TARGET)
            {
                return DisplayErrorCode.Fail;
            }

            NV_VIEW_TARGET_INFO info = new NV_VIEW_TARGET_INFO();
            info.target = new NV_VIEW_TARGET[NvAPIDefines.NVAPI_MAX_VIEW_TARGET];
            info.version = NvAPIDefines.MakeVersion(typeof(NV_VIEW_TARGET_INFO), 2);
            info.count = (uint)paths.Count;
            for (int k = 0; k < paths.Count; k++)
            {
                SourceModeInfo sm = paths[k].SourceMode;
                // A path without a source mode is treated like one positioned at the origin.
                bool gdiPrimary = (sm == null) || (sm.Position.X == 0 && sm.Position.Y == 0);
                info.target[k].deviceMask = paths[k].TargetID;
                info.target[k].sourceId = (uint)sources.IndexOf(paths[k].SourceID);
                // Bit 1 is set only for the first path and bit 4 only for paths at the origin or
                // without a source mode, so one target can carry both.
                info.target[k].flags = ((k == 0) ? 1u : 0u) | (gdiPrimary ? 4u : 0u);
            }

            if (NvAPI_SetView(hDisplay, ref info, mode) != NvAPIDefines.NVAPI_OK)
            {
                return DisplayErrorCode.Fail;
            }
            // Only SetDevice is flagged, so the resolution is still open for a later step.
            flag = flag | DisplayProcFlag.SetDevice;
            return DisplayErrorCode.Success;
        }

        #region NvAPI helpers

        /// <summary>
        /// Resolves one NvAPI entry by its interface ID; a zero pointer yields null, which the
        /// constructor and the callers test.
        /// </summary>
        private static T GetNvAPIFunction<T>(nvapi_QueryInterface query, uint id) where T : class
        {
            IntPtr proc = query(id);
            if (proc == IntPtr.Zero)
            {
                return null;
            }
            return Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
        }

        /// <summary>
        /// The path array is allocated at its full size for marshalling, with version 4 of the
        /// structure and count set to the capacity, as GetViewEx expects on input.
        /// </summary>
        private static NV_DISPLAY_PATH_INFO NewDisplayPathInfo()
        {
            NV_DISPLAY_PATH_INFO info = new NV_DISPLAY_PATH_INFO();
            info.path = new NV_DISPLAY_PATH[NvAPIDefines.NVAPI_ADVANCED_MAX_DISPLAY_PATH];
            info.version = NvAPIDefines.MakeVersion(typeof(NV_DISPLAY_PATH_INFO), 4);
            info.count = NvAPIDefines.NVAPI_ADVANCED_MAX_DISPLAY_PATH;
            return info;
        }

        /// <summary>
        /// 表示ハンドルの物理GPUの番号 (見つからなければ -1)
        /// </summary>
        private int GetGPUIndexFromDisplay(IntPtr hDisplay)
        {
            // Only the first GPU reported for the display is used; its position in hPhysicalGpu is
            // the index, and Array.IndexOf gives -1 when it is absent.
            IntPtr[] gpus = new IntPtr[NvAPIDefines.NVAPI_MAX_PHYSICAL_GPUS];
            uint count;
            if (NvAPI_GetPhysicalGPUsFromDisplay(hDisplay, gpus, out count) != NvAPIDefines.NVAPI_OK || count == 0)
            {
                return -1;
            }
            return Array.IndexOf(hPhysicalGpu, gpus[0]);
        }

        /// <summary>
        /// アイテムの有効なパス (GDIプライマリを先頭)、ソースの一覧、設定先の表示ハンドルと NV_TARGET_VIEW_MODE を得る。
        /// このGPUのパスでなければ -1。
        /// </summary>
        private int GetTargetView(DisplayItem item, out List<DisplayPathInfo> paths, out List<uint> sources, out IntPtr hDisplay)
        {
            paths = new List<DisplayPathInfo>();
            sources = new List<uint>();
            hDisplay = IntPtr.Zero;
            // gpu stays -1 until the first usable path is seen; the later paths are compared with
            // it.
            int gpu = -1;

            if (!isSupported)
            {
                return -1;
            }

            foreach (DisplayPathInfo path in item)
            {
                // Paths without an assigned source, such as those built by NewPathInfo, are not
                // part of the target view and are skipped.
                if (path.SourceID == DisplayPathInfo.InvalidSourceID)
                {
                    continue;
                }
                int g = GetAdapterDevicePath(path.AdapterDevicePath, NVSignature);
                // A GPU index of -1 becomes a large uint after the cast and is not in the list, so
                // a path from another adapter ends here too.
                if (!ListGPUHandle.Contains((uint)g) || (gpu >= 0 && g != gpu) || path.TargetID == 0)
                {
                    return -1;  // 他のGPUのパス、またはGPUをまたぐ構成
                }
                gpu = g;
                bool primary = (path.SourceMode != null && path.SourceMode.Position.X == 0 && path.SourceMode.Position.Y == 0);
                // A path at the origin is inserted at the front and any other is appended; if
                // several are at the origin, the last one seen ends up first.
                paths.Insert(primary ? 0 : paths.Count, path);
            }
            // Sources are listed once each in path order, which fixes the sourceId indices used by
            // both setters.
            foreach (DisplayPathInfo path in paths)
            {
                if (!sources.Contains(path.SourceID))
                {
                    sources.Add(path.SourceID);
                }
            }

            IntPtr h;
            // The search stops at the first display handle on this GPU; with no usable path gpu is
            // -1, the loop never runs and -1 is returned below.
            for (uint i = 0; gpu >= 0 && hDisplay == IntPtr.Zero && NvAPI_EnumNvidiaDisplayHandle(i, out h) == NvAPIDefines.NVAPI_OK; i++)
            {
                if (GetGPUIndexFromDisplay(h) == gpu)
                {
                    hDisplay = h;
                }
            }
            if (hDisplay == IntPtr.Zero)
            {
                return -1;
            }

            // Example: SourceIDs 3 and 3 give one source and, with two paths, Clone; SourceIDs 3
            // and 5 give DualView; a single path gives Standard.
            if (sources.Count > 1)
            {
                return NvAPIDefines.NV_VIEW_MODE_DUALVIEW;
            }
            return (paths.Count > 1) ? NvAPIDefines.NV_VIEW_MODE_CLONE : NvAPIDefines.NV_VIEW_MODE_STANDARD;
        }

        /// <summary>
        /// 出力のパス: アダプター "nv"+GPU番号、TargetID は出力マスク、コネクタとモニタ名を付ける。
        /// </summary>
        private DisplayPathInfo NewPathInfo(int gpu, uint outputId)
        {
            DisplayPathInfo dpi = new DisplayPathInfo();
            dpi.AdapterDevicePath = MakeAdapterDevicePath(gpu, NVSignature);
            dpi.TargetID = outputId;
            // New paths carry no source, so GetTargetView skips them until a source is assigned.
            dpi.SourceID = DisplayPathInfo.InvalidSourceID;
            dpi.IsTargetAvailable = true;
            dpi.OutputConnector = ConvDevTypeToGeneric(GetConnectorType(gpu, outputId));

            TargetDeviceName tdn = new TargetDeviceName();
            // The monitor name is attached only when it was found, and it takes the connector type
            // of this path.
            if (GetTargetDeviceName(dpi, ref tdn))
            {
                tdn.OutputType = dpi.OutputConnector;
                dpi.TargetDevice = tdn;
            }
            return dpi;
        }

        /// <summary>
        /// 出力のコネクタ種別 (NV_GPU_CONNECTOR_TYPE)。NvAPI_GPU_GetConnectorInfo が答えなければ出力マスクの種類 (CRT/TV/DFP) から。
        /// </summary>
        private uint GetConnectorType(int gpu, uint outputId)
        {
            // The version and the reserved array are set before the call so the structure can be
            // marshalled.
            if (NvAPI_GPU_GetConnectorInfo != null)
            {
                NV_GPU_CONNECTOR_INFO info = new NV_GPU_CONNECTOR_INFO();
                info.reserved = new uint[6];
                info.version = NvAPIDefines.MakeVersion(typeof(NV_GPU_CONNECTOR_INFO), 1);
                if (NvAPI_GPU_GetConnectorInfo(hPhysicalGpu[gpu], outputId, ref info) == NvAPIDefines.NVAPI_OK)
                {
                    return info.connectorType;
                }
            }

            // Without a driver answer the type is guessed from the mask group, tested in the order
            // CRT, TV, DFP; a mask spanning several groups gets the first match.
            NV_TARGET_DEVICE_MASK mask = (NV_TARGET_DEVICE_MASK)outputId;
            if ((mask & (NV_TARGET_DEVICE_MASK.NV_DEVMASK_CRT0 | NV_TARGET_DEVICE_MASK.NV_DEVMASK_CRT1 |
                         NV_TARGET_DEVICE_MASK.NV_DEVMASK_CRT2 | NV_TARGET_DEVICE_MASK.NV_DEVMASK_CRT3)) != 0)
            {
                return NvAPIDefines.NVAPI_GPU_CONNECTOR_VGA_15_PIN;
            }
            if ((mask & (NV_TARGET_DEVICE_MASK.NV_DEVMASK_TV0 | NV_TARGET_DEVICE_MASK.NV_DEVMASK_TV1 |
                         NV_TARGET_DEVICE_MASK.NV_DEVMASK_TV2 | NV_TARGET_DEVICE_MASK.NV_DEVMASK_TV3)) != 0)
            {
                return NvAPIDefines.NVAPI_GPU_CONNECTOR_TV_SVIDEO;
            }
            if ((mask & (NV_TARGET_DEVICE_MASK.NV_DEVMASK_DFP0 | NV_TARGET_DEVICE_MASK.NV_DEVMASK_DFP1 |
                         NV_TARGET_DEVICE_MASK.NV_DEVMASK_DFP2 | NV_TARGET_DEVICE_MASK.NV_DEVMASK_DFP3)) != 0)
            {
                return NvAPIDefines.NVAPI_GPU_CONNECTOR_DVI_D;
            }
            return NvAPIDefines.NVAPI_GPU_CONNECTOR_UNKNOWN;
        }

        /// <summary>
        /// Depths other than 8, 16, 24 or 32 become Unknown, and Unknown goes back out as 0.
        /// </summary>
        private static ColorFormat ConvDepthToGeneric(uint depth)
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

        private static uint ConvColorFormatToDepth(ColorFormat c)
        {
            switch (c)
            {
                case ColorFormat._8bpp: return 8;
                case ColorFormat._16bpp: return 16;
                case ColorFormat._24bpp: return 24;
                case ColorFormat._32bpp: return 32;
                default: return 0;
            }
        }

        // NV_SCALING <-> ScalingType
        private static ScalingType ConvScalingToGeneric(uint s)
        {
            switch (s)
            {
                case 1: return ScalingType.Identity;                // MONITOR_SCALING
                case 2: return ScalingType.Stretched;               // ADAPTER_SCALING
                case 3: return ScalingType.Centered;                // CENTERED
                case 5: return ScalingType.AspectRatioCenterdMax;   // ASPECT_SCALING
                case 255: return ScalingType.Custom;
                default: return ScalingType.Preferred;
            }
        }

        private static uint ConvScalingToNV(ScalingType s)
        {
            switch (s)
            {
                case ScalingType.Identity: return 1;
                case ScalingType.Stretched: return 2;
                case ScalingType.Centered: return 3;
                case ScalingType.AspectRatioCenterdMax: return 5;
                default: return 0;  // NV_SCALING_DEFAULT
            }
        }

        #endregion
    }
}
