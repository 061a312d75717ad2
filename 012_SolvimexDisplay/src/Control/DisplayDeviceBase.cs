/*
 * Routes display-configuration requests through a linked chain of back-end nodes, each a subclass
 * of this abstract type. Every public operation first calls this node's abstract Call* hook. When
 * the hook returns NotSupport or RequireNext, the matching private Chain* method repeats the
 * attempt on nextInstance, node after node, until one answers or the chain ends. CreateInstance
 * and its variants probe the back ends, link the supported ones in a fixed order and dispose the
 * rest, and disposing the head disposes every later node. SetTransaction(Start) has each node
 * snapshot its current layout and all paths, and reads of those two come from the snapshot until
 * Stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;
using System.Text.RegularExpressions;

using System.Runtime.CompilerServices;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control
{
    internal abstract partial class DisplayDeviceBase : IDisplayDevice
    {
        // 現在の表示構成、およびすべての表示構成のキャッシュ
        private Solvimex.Display.DataType.DisplayItem cachedAllDisplayItem;

        /// <summary>
        /// Snapshot of the current layout taken by ChainSetTransaction(Start). While iscachedReady
        /// is true, GetCurrentDisplay, GetAllDisplayPaths, the Swap12 branch of
        /// SetCurrentDisplay(Test) and GetCachedCurrentDisplay copy from it instead of querying. It
        /// is null before the first Start and after Stop.
        /// </summary>
        private Solvimex.Display.DataType.DisplayItem cachedCurDisplayItem;

        /// <summary>
        /// Flag captured together with the current-layout snapshot. GetCachedCurrentDisplay hands
        /// it back with the snapshot, and Stop resets it to None.
        /// </summary>
        private DisplayProcFlag cachedCurFlag;

        /// <summary>
        /// True only after a Start in which both CallGetAllDisplayPaths and CallGetCurrentDisplay
        /// succeeded on this node. Every cache read checks it first, so a failed Start leaves the
        /// node querying live.
        /// </summary>
        private bool iscachedReady;

        // 責任連鎖
        protected DisplayDeviceBase nextInstance;

        // このGPUのプロパティを拡張する場合に使用します
        protected bool isSupported;

        /// <summary>
        /// Last mode passed to SetTransaction on this node, and what RefreshTransaction reads to
        /// decide whether to rebuild the snapshots. ChainSetTransaction does not write it on
        /// downstream nodes.
        /// </summary>
        protected TransactionMode nowTransactionMode;

        /// <summary>
        /// Reported by GPUName and GetGPUType. The constructor sets Generic, and being protected it
        /// can be overwritten by subclasses.
        /// </summary>
        protected GPUType gpuType;

        /// <summary>
        /// Backing field for IsUseGenerator and the protected UseGenerator property. It stays false
        /// unless a subclass sets the property.
        /// </summary>
        private bool useGenerator;

        // 使用しているGPUのプロパティを拡張する場合に使用します
        protected GPUType useGPUType;
        protected int MaxMultiMonitor;
        // GPUの付加機能をサポートしているかどうかの判定
        protected bool isSupportGetDigitalDisplayPortInfo = false;

        // 以下はサブクラスでオーバーライドする関数
        protected internal abstract DisplayErrorCode CallSetCurrentDisplay(Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag);

        /// <summary>
        /// Same contract as CallSetCurrentDisplay, reached through SetCurrentDisplayTest. For every
        /// Call* hook, returning NotSupport or RequireNext passes the same arguments to the next
        /// node, including ref buffers a declining node may already have written. Any other code
        /// stops the walk and becomes the caller's result.
        /// </summary>
        protected abstract DisplayErrorCode CallSetCurrentDisplayTest(Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag);

        protected abstract DisplayErrorCode CallSetPrimaryResolution(Solvimex.Display.DataType.DisplayItem item);

        /// <summary>
        /// Live query of the current layout. ChainSetTransaction stores its result as the snapshot,
        /// and GetCachedCurrentDisplay falls back to it when no snapshot is ready.
        /// </summary>
        protected abstract DisplayErrorCode CallGetCurrentDisplay(ref Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag);

        /// <summary>
        /// Live enumeration of every path this node can report. Its output becomes
        /// cachedAllDisplayItem on Start, and GetConnectedItemKeys uses it as the list of connected
        /// outputs.
        /// </summary>
        protected abstract DisplayErrorCode CallGetAllDisplayPaths(ref Solvimex.Display.DataType.DisplayItem item);

        /// <summary>
        /// Appends qualifying item keys to a list shared along the chain. Subclasses can implement
        /// it with GetConnectedItemKeys.
        /// </summary>
        protected abstract DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref System.Collections.Generic.List<string> keys);

        protected abstract DisplayErrorCode CallGetEDID(Solvimex.Display.DataType.DisplayPathInfo path, ref System.Collections.Generic.List<byte> edid);

        /// <summary>
        /// Fills mode in place. GetPreferredMode passes in a freshly created TargetModeInfo, and
        /// RoundResolution replaces a result whose ActiveSize has a zero dimension with a 1024x768,
        /// 60 Hz default.
        /// </summary>
        protected abstract DisplayErrorCode CallGetPreferredMode(Solvimex.Display.DataType.DisplayPathInfo path, ref Solvimex.Display.DataType.TargetModeInfo mode);

        /// <summary>
        /// Reads length bytes at address and subaddress into buffer. ReadI2C and GetEDIDbyI2C are
        /// the entry points that start the walk.
        /// </summary>
        protected abstract DisplayErrorCode CallReadI2C(Solvimex.Display.DataType.DisplayPathInfo path, uint address, uint subaddress, int length, ref System.Collections.Generic.List<byte> buffer);

        protected abstract DisplayErrorCode CallWriteI2C(Solvimex.Display.DataType.DisplayPathInfo path, uint address, uint subaddress, System.Collections.Generic.List<byte> buffer);

        protected abstract DisplayErrorCode CallReadAUX(Solvimex.Display.DataType.DisplayPathInfo path, uint address, int length, ref System.Collections.Generic.List<byte> buffer, AUXOpType optype);

        protected abstract DisplayErrorCode CallWriteAUX(Solvimex.Display.DataType.DisplayPathInfo path, uint address, System.Collections.Generic.List<byte> buffer, AUXOpType optype);

        protected abstract DisplayErrorCode CallSetGammaRamp(Solvimex.Display.DataType.DisplayPathInfo path);

        protected abstract DisplayErrorCode CallGetGammaRamp(ref Solvimex.Display.DataType.DisplayPathInfo path);

        protected abstract DisplayErrorCode CallIsSupportedGammaRamp3D(ref bool issupported);

        protected abstract DisplayErrorCode CallSetGammaRamp3D(Solvimex.Display.DataType.DisplayPathInfo path);

        protected abstract DisplayErrorCode CallGetGammaRamp3D(ref Solvimex.Display.DataType.DisplayPathInfo path);

        protected abstract DisplayErrorCode CallSetColor(Solvimex.Display.DataType.DisplayPathInfo path);

        protected abstract DisplayErrorCode CallGetColor(ref Solvimex.Display.DataType.DisplayPathInfo path);

        /// <summary>
        /// count arrives preset to 2 from GetSupportedMultiMonitorsCount, so a node that declines
        /// can leave it untouched.
        /// </summary>
        protected abstract DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count);
        protected abstract DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count);
        /// <summary>
        /// isenable counts only when the final status is Success; IsNeedNativeAPI reports false for
        /// any other status.
        /// </summary>
        protected abstract DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable);

        /// <summary>
        /// A node may leave comparer null, and GetComparerForIndexing then substitutes
        /// DisplayPathInfoComparer(false).
        /// </summary>
        protected abstract DisplayErrorCode CallGetComparerForIndexing(ref System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> comparer);

        protected abstract DisplayErrorCode CallGetComparerForClone(ref System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> comparer);

        protected abstract DisplayErrorCode CallGetMonitorPowerState(Solvimex.Display.DataType.DisplayPathInfo path, ref PowerState capable, ref PowerState current);

        protected abstract DisplayErrorCode CallSetMonitorPowerState(Solvimex.Display.DataType.DisplayPathInfo path, PowerState state);

        protected abstract DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support);

        // パスに個別なアダプター名を作る
        protected string MakeAdapterDevicePath(int i, string signature)
        {
            // Appends the decimal index to the signature: signature "sig" with i = 3 gives "sig3".
            // GetAdapterDevicePath reverses this.
            int i_cp;
            i_cp = i;
            return signature + i_cp.ToString();
        }

        // ここで標準で提供できるのは以上
        // 以下はDisplayDeviceBaseクラスで処理する関数
        // アダプターパスから番号を得る
        protected int GetAdapterDevicePath(string path, string signature)
        {
            // Result stays -1 unless the path starts with the signature and the remainder parses
            // as an integer. "sig3" with "sig" gives 3. "sig" alone or "sigX" gives -1, because
            // int.Parse throws FormatException on an empty or non-numeric remainder. "other3"
            // gives -1 without any parse.
            int n;

            n = -1;

            // シグネチャから始まっているかどうか
            if (path.StartsWith(signature))
            {
                string remain;
                remain = path.Remove(0, signature.Length);
                // 残りを整数に変換できるかどうか
                try
                {
                    n = int.Parse(remain);
                }
                catch (System.FormatException)
                {
                    n = -1;
                }
            }

            return n;
        }

        /// <summary>
        /// Rearranges only the first two paths of an item into a left-to-right pair and leaves
        /// later paths untouched; an item with fewer than two paths is returned unchanged.
        /// SetCurrentDisplay and SetCurrentDisplayTest call it on the current layout for Swap12.
        /// Afterwards item[0] sits at the origin and item[1] directly to its right.
        /// </summary>
        protected void SwapDisplayPathInfo(ref Solvimex.Display.DataType.DisplayItem item)
        {
            if (item.Count >= 2)
            {
                Solvimex.Display.DataType.DisplayPathInfo display1, display2;
                Solvimex.Display.DataType.SourceModeInfo tmp_sm1, tmp_sm2;
                Solvimex.Display.DataType.PointL tmp_point;
                int i;

                // 認識できない場合は表示拡張ではないないか、PositionがUnknownとなっている。
                if (item[1].SourceMode.Position.X == 0 && item[1].SourceMode.Position.Y == 0)
                {
                    // Second path already at the origin: the order stays, and IsSourceResolution
                    // is set so RoundResolution treats the sizes in the modes as requested values.
                    display1 = item[0];
                    display2 = item[1];
                    item.IsSourceResolution = true;
                }
                else
                {
                    // Second path placed elsewhere: the two paths trade list positions and trade
                    // SourceIDs, so each list slot keeps its source while the displays move.
                    // Example: item[0] 1920 wide at (0,0) and item[1] 1280 wide at (1920,0) become
                    // item[0] = the 1280 display at (0,0) and item[1] = the 1920 display at
                    // (1280,0).
                    display1 = item[1];
                    display2 = item[0];

                    // The swap round-trips the uint SourceID through int. In an unchecked context
                    // the cast keeps the bit pattern, so the value comes back unchanged.
                    i = (int)display1.SourceID;
                    display1.SourceID = display2.SourceID;
                    display2.SourceID = (uint)i;

                    item.IsSourceResolution = false;
                }

                // Position設定
                tmp_point = new Solvimex.Display.DataType.PointL(0, 0);
                // Each mode is rebuilt rather than edited, so only Position changes while width,
                // height and pixel format carry over.
                tmp_sm1 = display1.SourceMode;
                display1.SourceMode = new Solvimex.Display.DataType.SourceModeInfo(
                    tmp_sm1.Width, tmp_sm1.Height,
                    tmp_sm1.PixelFormat, tmp_point);
                tmp_sm2 = display2.SourceMode;
                // display2 is placed at x equal to display1's width, so the two displays share a
                // top edge and touch side by side.
                tmp_point = new Solvimex.Display.DataType.PointL((int)tmp_sm1.Width, 0);
                display2.SourceMode = new Solvimex.Display.DataType.SourceModeInfo(
                    tmp_sm2.Width, tmp_sm2.Height,
                    tmp_sm2.PixelFormat, tmp_point);

                // 結果を配列に返す
                item[0] = display1;
                item[1] = display2;
            }
        }

        /// <summary>
        /// The default declines, so SetResolution falls through to the next node and returns
        /// NotSupport when no node overrides this.
        /// </summary>
        protected virtual DisplayErrorCode CallSetResolution(Solvimex.Display.DataType.DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Reads through this node and then the chain, but only the bytes come back. The status
        /// codes are dropped, and the caller gets whatever the nodes left in the list, which starts
        /// empty.
        /// </summary>
        protected virtual byte[] ReadI2C(Solvimex.Display.DataType.DisplayPathInfo path, uint address, uint subaddress, int length)
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            System.Collections.Generic.List<byte> buffer = null;
            buffer = new System.Collections.Generic.List<byte>();

            ret = CallReadI2C(path, address, subaddress, length, ref buffer);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainReadI2C(path, address, subaddress, length, ref buffer);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// The array is copied into a List because the write hooks take List&lt;byte&gt;.
        /// ChainWriteI2C starts at this node, so the result is the code of the first node that does
        /// not decline.
        /// </summary>
        protected virtual DisplayErrorCode WriteI2C(Solvimex.Display.DataType.DisplayPathInfo path, uint address, uint subaddress, byte[] buffer)
        {
            System.Collections.Generic.List<byte> buf = new System.Collections.Generic.List<byte>(buffer);
            return ChainWriteI2C(path, address, subaddress, buf);
        }

        /// <summary>
        /// Same pattern as ReadI2C for the AUX channel; optype passes unchanged to every node
        /// tried.
        /// </summary>
        protected virtual byte[] ReadAUX(Solvimex.Display.DataType.DisplayPathInfo path, uint address, int length, AUXOpType optype)
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            System.Collections.Generic.List<byte> buffer = null;
            buffer = new System.Collections.Generic.List<byte>();

            ret = CallReadAUX(path, address, length, ref buffer, optype);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainReadAUX(path, address, length, ref buffer, optype);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Mirrors WriteI2C for AUX writes and returns the answering node's code.
        /// </summary>
        protected virtual DisplayErrorCode WriteAUX(Solvimex.Display.DataType.DisplayPathInfo path, uint address, byte[] buffer, AUXOpType optype)
        {
            System.Collections.Generic.List<byte> buf = new System.Collections.Generic.List<byte>(buffer);
            return ChainWriteAUX(path, address, buf, optype);
        }

        // ここからは見えない
        private DisplayErrorCode ChainSetCurrentDisplay(Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag)
        {
            // Recursive walk shared by the Chain* methods: try this node, and on NotSupport or
            // RequireNext recurse into nextInstance with the same arguments. When the chain runs
            // out, the last node's declining code is returned. Example: node A declines and node B
            // returns Fail, so the result is Fail and a third node C is never asked.
            DisplayErrorCode ret;
            ret = CallSetCurrentDisplay(item, ref flag);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetCurrentDisplay(item, ref flag);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainSetCurrentDisplayTest(Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag)
        {
            // Same walk as ChainSetCurrentDisplay, using the test hook on each node.
            DisplayErrorCode ret;
            ret = CallSetCurrentDisplayTest(item, ref flag);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetCurrentDisplayTest(item, ref flag);
                }
            }
            return ret;
        }
        private DisplayErrorCode ChainSetPrimaryResolution(Solvimex.Display.DataType.DisplayItem item)
        {
            DisplayErrorCode ret;
            // Only the first node that does not decline applies the primary resolution.
            ret = CallSetPrimaryResolution(item);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetPrimaryResolution(item);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainSetResolution(Solvimex.Display.DataType.DisplayItem item)
        {
            DisplayErrorCode ret;
            // Uses the overridable CallSetResolution. Its base version declines, so nodes that do
            // not override it pass straight through.
            ret = CallSetResolution(item);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetResolution(item);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetCurrentDisplay(ref Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode ret;
            // Unlike the other walks, each node answers from its own snapshot when it holds one,
            // through GetCachedCurrentDisplay, and queries live only when it does not.
            ret = GetCachedCurrentDisplay(ref item, ref flag);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetCurrentDisplay(ref item, ref flag);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetAllDisplayPaths(ref Solvimex.Display.DataType.DisplayItem item)
        {
            DisplayErrorCode ret;
            // A ready snapshot on this node ends the walk with Success, so later nodes are not
            // consulted while a transaction is open here.
            if (iscachedReady)
            {
                item.CopyFrom(cachedAllDisplayItem);
                ret = DisplayErrorCode.Success;
            }
            else
            {
                ret = CallGetAllDisplayPaths(ref item);
                if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
                {
                    if (nextInstance != null)
                    {
                        DisplayDeviceBase next;
                        next = nextInstance;
                        ret = next.ChainGetAllDisplayPaths(ref item);
                    }
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetAvailableDisplays(QueryMultiPath queryMultiPath, ref System.Collections.Generic.List<string> keys)
        {
            DisplayErrorCode ret;
            // keys is the same list on every node, so entries appended by a node that then
            // declines stay for the next node to extend.
            ret = CallGetAvailableDisplays(queryMultiPath, ref keys);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetAvailableDisplays(queryMultiPath, ref keys);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetEDID(Solvimex.Display.DataType.DisplayPathInfo path, ref System.Collections.Generic.List<byte> edid)
        {
            DisplayErrorCode ret;
            // edid is shared along the walk, so any bytes a declining node appended remain in the
            // list passed on.
            ret = CallGetEDID(path, ref edid);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetEDID(path, ref edid);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetPreferredMode(Solvimex.Display.DataType.DisplayPathInfo path, ref Solvimex.Display.DataType.TargetModeInfo mode)
        {
            DisplayErrorCode ret;
            ret = CallGetPreferredMode(path, ref mode);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetPreferredMode(path, ref mode);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainReadI2C(Solvimex.Display.DataType.DisplayPathInfo path, uint address, uint subaddress, int length, ref System.Collections.Generic.List<byte> buffer)
        {
            DisplayErrorCode ret;
            // Entered from ReadI2C and GetEDIDbyI2C after the first node declines.
            ret = CallReadI2C(path, address, subaddress, length, ref buffer);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainReadI2C(path, address, subaddress, length, ref buffer);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainWriteI2C(Solvimex.Display.DataType.DisplayPathInfo path, uint address, uint subaddress, System.Collections.Generic.List<byte> buffer)
        {
            DisplayErrorCode ret;
            // buffer is handed unchanged to every node tried.
            ret = CallWriteI2C(path, address, subaddress, buffer);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainWriteI2C(path, address, subaddress, buffer);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainReadAUX(Solvimex.Display.DataType.DisplayPathInfo path, uint address, int length, ref System.Collections.Generic.List<byte> buffer, AUXOpType optype)
        {
            DisplayErrorCode ret;
            ret = CallReadAUX(path, address, length, ref buffer, optype);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainReadAUX(path, address, length, ref buffer, optype);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainWriteAUX(Solvimex.Display.DataType.DisplayPathInfo path, uint address, System.Collections.Generic.List<byte> buffer, AUXOpType optype)
        {
            DisplayErrorCode ret;
            ret = CallWriteAUX(path, address, buffer, optype);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainWriteAUX(path, address, buffer, optype);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainSetGammaRamp(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            // Each node in turn gets the whole path object until one stops declining.
            ret = CallSetGammaRamp(path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetGammaRamp(path);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetGammaRamp(ref Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallGetGammaRamp(ref path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetGammaRamp(ref path);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainIsSupportedGammaRamp3D(ref bool issupported)
        {
            DisplayErrorCode ret;
            ret = CallIsSupportedGammaRamp3D(ref issupported);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainIsSupportedGammaRamp3D(ref issupported);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainSetGammaRamp3D(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallSetGammaRamp3D(path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetGammaRamp3D(path);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetGammaRamp3D(ref Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallGetGammaRamp3D(ref path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetGammaRamp3D(ref path);
                }
            }
            return ret;
        }
        private DisplayErrorCode ChainSetColor(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallSetColor(path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetColor(path);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetColor(ref Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallGetColor(ref path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetColor(ref path);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetSupportedMultiMonitorsCount(ref int count)
        {
            DisplayErrorCode ret;
            ret = CallGetSupportedMultiMonitorsCount(ref count);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetSupportedMultiMonitorsCount(ref count);
                }
            }
            return ret;
        }
        private DisplayErrorCode ChainGetSupportedCloneMonitorsCount(ref int count)
        {
            DisplayErrorCode ret;
            ret = CallGetSupportedCloneMonitorsCount(ref count);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetSupportedCloneMonitorsCount(ref count);
                }
            }
            return ret;
        }
        private DisplayErrorCode ChainIsNeedNativeAPI(ref bool isenable)
        {
            DisplayErrorCode ret;
            ret = CallIsNeedNativeAPI(ref isenable);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                DisplayDeviceBase next;
                if (nextInstance != null)
                {
                    next = nextInstance;
                    ret = next.ChainIsNeedNativeAPI(ref isenable);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetComparerForIndexing(ref System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> comparer)
        {
            DisplayErrorCode ret;
            // comparer starts null at the public entry. A node that declines may leave it null for
            // GetComparerForIndexing to replace.
            ret = CallGetComparerForIndexing(ref comparer);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                DisplayDeviceBase next;
                // ここで使われるインスタンスは一番最後以外は基本クラスで処理する
                if (nextInstance != null)
                {
                    next = nextInstance;
                    ret = next.ChainGetComparerForIndexing(ref comparer);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetComparerForClone(ref System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> comparer)
        {
            DisplayErrorCode ret;
            ret = CallGetComparerForClone(ref comparer);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                DisplayDeviceBase next;
                // ここで使われるインスタンスは一番最後以外は基本クラスで処理する
                if (nextInstance != null)
                {
                    next = nextInstance;
                    ret = next.ChainGetComparerForClone(ref comparer);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetMonitorPowerState(Solvimex.Display.DataType.DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            DisplayErrorCode ret;
            // capable and current travel down by ref, so values written by a declining node can
            // still be seen by later nodes and the caller.
            ret = CallGetMonitorPowerState(path, ref capable, ref current);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetMonitorPowerState(path, ref capable, ref current);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainSetMonitorPowerState(Solvimex.Display.DataType.DisplayPathInfo path, PowerState state)
        {
            DisplayErrorCode ret;
            ret = CallSetMonitorPowerState(path, state);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetMonitorPowerState(path, state);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            DisplayErrorCode ret;
            ret = CallGetSupportedPowerControlFunction(ref support);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetSupportedPowerControlFunction(ref support);
                }
            }
            return ret;
        }

        private DisplayErrorCode ChainSetTransaction(TransactionMode mode)
        {
            // Unlike the other walks, every node runs this regardless of its own result, and the
            // code returned is the last node's. A later node's Success therefore overwrites an
            // earlier node's Fail.
            DisplayErrorCode ret;
            ret = DisplayErrorCode.Fail;

            if (mode == TransactionMode.Start)
            {
                if (iscachedReady)
                {
                    // Stop also recurses down the chain, so downstream snapshots are cleared now
                    // and rebuilt when the Start recursion below reaches those nodes.
                    this.ChainSetTransaction(TransactionMode.Stop);
                }
                // Fresh containers are created before querying. The node's own Call hooks are
                // used, not the chain, so each node snapshots only what it can report itself.
                this.cachedAllDisplayItem = new Solvimex.Display.DataType.DisplayItem();
                this.cachedCurDisplayItem = new Solvimex.Display.DataType.DisplayItem();
                if (this.CallGetAllDisplayPaths(ref cachedAllDisplayItem) == DisplayErrorCode.Success)
                {
                    if (this.CallGetCurrentDisplay(ref cachedCurDisplayItem, ref cachedCurFlag) == DisplayErrorCode.Success)
                    {
                        // Ready only when both queries succeed. If either fails, the containers
                        // stay allocated but reads keep going live.
                        this.iscachedReady = true;
                        ret = DisplayErrorCode.Success;
                    }
                }
            }
            else
                if (mode == TransactionMode.Stop)
                {
                    // Each snapshot is emptied, disposed and dropped. The null checks make Stop
                    // harmless before any Start.
                    if (cachedAllDisplayItem != null)
                    {
                        cachedAllDisplayItem.Clear();
                        if (cachedAllDisplayItem != null)
                        {
                            ((System.IDisposable)cachedAllDisplayItem).Dispose();
                        }
                        cachedAllDisplayItem = null;
                    }
                    if (cachedCurDisplayItem != null)
                    {
                        cachedCurDisplayItem.Clear();
                        if (cachedCurDisplayItem != null)
                        {
                            ((System.IDisposable)cachedCurDisplayItem).Dispose();
                        }
                        cachedCurDisplayItem = null;
                    }
                    iscachedReady = false;
                    cachedCurFlag = DisplayProcFlag.None;
                    ret = DisplayErrorCode.Success;
                }

            // Runs for Start, Stop and any other mode, and replaces ret with the next node's
            // result.
            if (nextInstance != null)
            {
                DisplayDeviceBase next;
                next = nextInstance;
                ret = next.ChainSetTransaction(mode);
            }

            return ret;
        }

        private DisplayDeviceBase SetNextInstance(DisplayDeviceBase i)
        {
            // Returns this so linking and keeping a reference fit in one expression.
            nextInstance = i;
            return this;
        }

        /// <summary>
        /// Applies a layout through the chain. For a Swap12 request the current layout is read from
        /// the snapshot or the live chain; if it is Extend, SwapDisplayPathInfo swaps its first two
        /// paths and that layout is applied instead of the request. ExtendedClone and
        /// StretchedClone return Success without calling any node. Otherwise CEC_Proc receives the
        /// layout before the first hook.
        /// </summary>
        public virtual DisplayErrorCode SetCurrentDisplay(Solvimex.Display.DataType.DisplayItem item)
        {
            DisplayErrorCode ret;
            // flag collects whatever the hooks write but is not returned to the caller.
            DisplayProcFlag flag = 0;
            DisplayDeviceBase next;
            Solvimex.Display.DataType.DisplayItem item_cp;
            Solvimex.Display.DataType.DisplayItem cur_item = null;
            DisplayErrorCode ret2 = DisplayErrorCode.Success;
            DisplayProcFlag flag2 = 0;

            // クローンであればスキップする
            item_cp = item;

            // cur_item always exists so CopyFrom and the ref queries have a target, even when it
            // ends up unused.
            cur_item = new Solvimex.Display.DataType.DisplayItem();
            if (item.TopologyId == Topology.Swap12)
            {
                // Swapのときはに今の情報から入れ替える
                if (iscachedReady)
                {
                    cur_item.CopyFrom(cachedCurDisplayItem);
                    flag2 = cachedCurFlag;
                }
                else
                {
                    // No snapshot on this node: query live through the chain. A failure leaves
                    // ret2 non-Success, and the requested item is applied unchanged.
                    ret2 = CallGetCurrentDisplay(ref cur_item, ref flag2);
                    if (ret2 == DisplayErrorCode.NotSupport || ret2 == DisplayErrorCode.RequireNext)
                    {
                        if (nextInstance != null)
                        {
                            next = nextInstance;
                            ret2 = next.ChainGetCurrentDisplay(ref cur_item, ref flag2);
                        }
                    }
                }
                if (ret2 == DisplayErrorCode.Success)
                {
                    // Only an extended layout is swapped. For Clone or a single display, item_cp
                    // stays the caller's Swap12 item.
                    if (cur_item.TopologyId == Topology.Extend)
                    {
                        SwapDisplayPathInfo(ref cur_item);
                        item_cp = cur_item;
                    }
                }
            }

            // Both clone variants are answered with Success here without reaching any hook or
            // CEC_Proc.
            if (item_cp.TopologyId == Topology.ExtendedClone || item_cp.TopologyId == Topology.StretchedClone)
            {
                ret = DisplayErrorCode.Success;
            }
            else
            {
                // CEC_Proc sees the final layout, including one produced by the swap, before any
                // node applies it.
                CEC_Proc(item_cp);
                ret = CallSetCurrentDisplay(item_cp, ref flag);
                if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
                {
                    if (nextInstance != null)
                    {
                        next = nextInstance;
                        ret = next.ChainSetCurrentDisplay(item_cp, ref flag);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same Swap12 and clone handling as SetCurrentDisplay, but CEC_Proc is not called, and the
        /// layout goes to CallSetCurrentDisplayTest and its chain.
        /// </summary>
        public virtual DisplayErrorCode SetCurrentDisplayTest(Solvimex.Display.DataType.DisplayItem item)
        {
            DisplayErrorCode ret;
            DisplayProcFlag flag = 0;
            DisplayDeviceBase next;
            Solvimex.Display.DataType.DisplayItem item_cp;
            DisplayErrorCode ret2 = DisplayErrorCode.Success;
            Solvimex.Display.DataType.DisplayItem cur_item = null;
            DisplayProcFlag flag2 = 0;

            // クローンの場合はスキップする
            item_cp = item;

            cur_item = new Solvimex.Display.DataType.DisplayItem();
            if (item.TopologyId == Topology.Swap12)
            {
                // Swapのときはに今の情報から入れ替える
                if (iscachedReady)
                {
                    cur_item.CopyFrom(cachedCurDisplayItem);
                    flag2 = cachedCurFlag;
                }
                else
                {
                    ret2 = CallGetCurrentDisplay(ref cur_item, ref flag2);
                    if (ret2 == DisplayErrorCode.NotSupport || ret2 == DisplayErrorCode.RequireNext)
                    {
                        if (nextInstance != null)
                        {
                            next = nextInstance;
                            ret2 = next.ChainGetCurrentDisplay(ref cur_item, ref flag2);
                        }
                    }
                }
                if (ret2 == DisplayErrorCode.Success)
                {
                    if (cur_item.TopologyId == Topology.Extend)
                    {
                        SwapDisplayPathInfo(ref cur_item);
                        item_cp = cur_item;
                    }
                }
            }

            // Cloneの場合はスキップする
            if (item_cp.TopologyId == Topology.ExtendedClone || item_cp.TopologyId == Topology.StretchedClone)
            {
                ret = DisplayErrorCode.Success;
            }
            else
            {
                // 変更する
                ret = CallSetCurrentDisplayTest(item_cp, ref flag);
                if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
                {
                    if (nextInstance != null)
                    {
                        next = nextInstance;
                        ret = next.ChainSetCurrentDisplayTest(item_cp, ref flag);
                    }
                }
            }
            return ret;
        }

        public virtual DisplayErrorCode SetPrimaryResolution(Solvimex.Display.DataType.DisplayItem item)
        {
            DisplayErrorCode ret;
            // The first node that does not decline applies the primary resolution, and its code is
            // returned.
            ret = CallSetPrimaryResolution(item);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetPrimaryResolution(item);
                }
            }
            return ret;
        }

        public virtual DisplayErrorCode SetResolution(Solvimex.Display.DataType.DisplayItem item)
        {
            DisplayErrorCode ret;
            // Reaches CallSetResolution on each node in turn. The base version declines, so the
            // result is NotSupport unless some node overrides it.
            ret = CallSetResolution(item);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetResolution(item);
                }
            }
            return ret;
        }

        public virtual Solvimex.Display.DataType.DisplayItem GetCurrentDisplay()
        {
            Solvimex.Display.DataType.DisplayItem item = null;
            item = new Solvimex.Display.DataType.DisplayItem();
            {
                DisplayDeviceBase next;
                DisplayErrorCode ret;
                DisplayProcFlag flag = 0;
                // The top node's snapshot wins when ready. Otherwise the chain is walked, and
                // downstream nodes may still answer from their own snapshots. The status is
                // discarded, so a chain where every node declines yields the DisplayItem as the
                // hooks left it rather than an error.
                if (iscachedReady)
                {
                    item.CopyFrom(cachedCurDisplayItem);
                }
                else
                {
                    ret = CallGetCurrentDisplay(ref item, ref flag);
                    if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
                    {
                        if (nextInstance != null)
                        {
                            next = nextInstance;
                            ret = next.ChainGetCurrentDisplay(ref item, ref flag);
                        }
                    }
                }
            }
            return item;
        }

        public virtual Solvimex.Display.DataType.DisplayItem GetAllDisplayPaths()
        {
            Solvimex.Display.DataType.DisplayItem item = null;
            item = new Solvimex.Display.DataType.DisplayItem();
            // Paths come from the snapshot or the chain and are sorted with GetComparerForIndexing
            // before SourceIDs are restored. The restore matches paths by identity, so sort order
            // does not affect it.
            ChainGetAllDisplayPaths(ref item);
            item.Sort(this.GetComparerForIndexing());

            // ISourceIDの復元をやる
            int i;
            {
                Solvimex.Display.DataType.DisplayPathInfo cur_item;
                Solvimex.Display.DataType.DisplayItem item_tmp = null;
                item_tmp = new Solvimex.Display.DataType.DisplayItem();
                DisplayDeviceBase next;
                DisplayErrorCode ret;
                DisplayProcFlag flag = 0;
                // The current layout, from the snapshot or live, supplies the SourceIDs of the
                // active paths.
                if (iscachedReady)
                {
                    item_tmp.CopyFrom(cachedCurDisplayItem);
                    flag = cachedCurFlag;
                }
                else
                {
                    ret = CallGetCurrentDisplay(ref item_tmp, ref flag);
                    if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
                    {
                        if (nextInstance != null)
                        {
                            next = nextInstance;
                            ret = next.ChainGetCurrentDisplay(ref item_tmp, ref flag);
                        }
                    }
                }
                // 小さいほうのループ
                foreach (Solvimex.Display.DataType.DisplayPathInfo cur_item_loopVariable in item_tmp)
                {
                    cur_item = cur_item_loopVariable;
                    // Every active path is compared with every path by AdapterDevicePath and
                    // TargetID, and each match takes the active SourceID. Example: active (adapter
                    // "a0", target 5, source 1) sets SourceID 1 on the entry with adapter "a0" and
                    // target 5. Entries with no match keep the SourceID the all-paths query gave
                    // them.
                    for (i = 0; i < item.Count; i++)
                    {
                        if (cur_item.AdapterDevicePath == item[i].AdapterDevicePath && cur_item.TargetID == item[i].TargetID)
                        {
                            // ここで再度セットする
                            item[i].SourceID = cur_item.SourceID;
                        }
                    }
                }
            }
            return item;
        }

        public virtual string[] GetAvailableDisplays(QueryMultiPath queryMultiPath)
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            System.Collections.Generic.List<string> keys = null;
            keys = new System.Collections.Generic.List<string>();

            // keys is shared along the chain, so each node tried can append. Only the collected
            // strings are returned; the status is discarded.
            ret = CallGetAvailableDisplays(queryMultiPath, ref keys);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainGetAvailableDisplays(queryMultiPath, ref keys);
                }
            }
            return keys.ToArray();
        }

        // EDIDを得る
        public virtual byte[] GetEDID(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            System.Collections.Generic.List<byte> edid = null;
            edid = new System.Collections.Generic.List<byte>();

            // An empty array comes back when no node wrote EDID bytes, because the status code is
            // not returned.
            ret = CallGetEDID(path, ref edid);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainGetEDID(path, ref edid);
                }
            }
            return edid.ToArray();
        }

        public virtual byte[] GetEDIDbyI2C(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            System.Collections.Generic.List<byte> edid = null;
            edid = new System.Collections.Generic.List<byte>();

            // Reads 128 bytes from the given I2C address at subaddress 0, which is the minimum
            // length GetPreferedModeFromEDID accepts.
            ret = CallReadI2C(path, 0xA1, 0x00, 128, ref edid);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainReadI2C(path, 0xA1, 0x00, 128, ref edid);
                }
            }
            return edid.ToArray();
        }

        public virtual Solvimex.Display.DataType.TargetModeInfo GetPreferredMode(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            Solvimex.Display.DataType.TargetModeInfo mode = null;
            mode = new Solvimex.Display.DataType.TargetModeInfo();

            // The freshly created mode is returned even when every node declines. RoundResolution
            // replaces a result whose ActiveSize has a zero dimension with 1024x768 at 60 Hz.
            ret = CallGetPreferredMode(path, ref mode);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainGetPreferredMode(path, ref mode);
                }
            }
            return mode;
        }

        public virtual DisplayErrorCode SetGammaRamp(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            // The first node that does not decline applies the gamma ramp carried in path.
            ret = CallSetGammaRamp(path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetGammaRamp(path);
                }
            }
            return ret;
        }

        public virtual DisplayErrorCode GetGammaRamp(ref Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            // path is passed by ref so the answering node can fill the ramp into it.
            ret = CallGetGammaRamp(ref path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetGammaRamp(ref path);
                }
            }
            return ret;
        }

        public virtual bool IsSupportedGammaRamp3D()
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            bool issupported = false;

            // issupported stays false unless a node sets it; the status itself is ignored.
            ret = CallIsSupportedGammaRamp3D(ref issupported);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainIsSupportedGammaRamp3D(ref issupported);
                }
            }
            return issupported;
        }

        public virtual DisplayErrorCode SetGammaRamp3D(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallSetGammaRamp3D(path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetGammaRamp3D(path);
                }
            }
            return ret;
        }

        public virtual DisplayErrorCode GetGammaRamp3D(ref Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallGetGammaRamp3D(ref path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetGammaRamp3D(ref path);
                }
            }
            return ret;
        }

        public virtual DisplayErrorCode SetColor(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            // Colour settings travel inside path, and the answering node's code is returned.
            ret = CallSetColor(path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetColor(path);
                }
            }
            return ret;
        }

        public virtual DisplayErrorCode GetColor(ref Solvimex.Display.DataType.DisplayPathInfo path)
        {
            DisplayErrorCode ret;
            ret = CallGetColor(ref path);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainGetColor(ref path);
                }
            }
            return ret;
        }

        public virtual bool IsSupported()
        {
            // CreateInstance and the other factories keep a node only when this is true. The base
            // constructor starts it false, so a subclass must set it for its node to be used.
            return isSupported;
        }

        // コンストラクタ
        public DisplayDeviceBase()
        {
            // The BIOS handler is created only to ask one capability question and is disposed when
            // the using block ends. Every probed node, supported or not, constructs one.
            using (Solvimex.BIOS.BIOSHandler bios = new Solvimex.BIOS.BIOSHandler())
            {
                isSupported = false;
                cachedAllDisplayItem = null;
                cachedCurDisplayItem = null;
                iscachedReady = false;
                cachedCurFlag = DisplayProcFlag.None;
                gpuType = GPUType.Generic; // Null Deviceがメッセージを出さないように設定
                nowTransactionMode = TransactionMode.Stop;

                nextInstance = null;
                useGenerator = false;
                useGPUType = GPUType.Unknown;

                // Queried once per node at construction and kept in a protected field for
                // subclasses.
                isSupportGetDigitalDisplayPortInfo = bios.IsSupportGetDigitalDisplayPortInfo();
            }
        }

        //■デストラクタメソッド
        private void DisposeChain()
        {
            // Disposing a node disposes its successor, whose own Dispose moves on to the next, so
            // disposing the head releases every node. Clearing nextInstance keeps a repeated
            // Dispose from reaching the successor again.
            DisplayDeviceBase next;
            next = nextInstance;
            if (next != null)
            {
                next.Dispose();
                nextInstance = null;
            }
        }

        //■インスタンス生成メソッド
        public static IDisplayDevice CreateInstance()
        {
            // Probes back ends in a fixed order: CCD, Intel, NVIDIA (the legacy NVIDIA class on
            // XP), AMD, then Legacy. Each supported one is appended after the last kept node and
            // each rejected one is disposed, so this order is the order in which requests visit
            // nodes. Example: only CCD and AMD supported gives CCD then AMD, with useGPUType =
            // Generic | AMD on the head. Returns null when nothing is supported.
            DisplayDeviceBase topNode;
            DisplayDeviceBase lowerNode;
            topNode = null;
            lowerNode = null;
            GPUType useGpu = GPUType.Unknown;
            DisplayDeviceBase ccd;

            ccd = new Solvimex.Display.Control.CCD.DisplayDeviceCCD();
            if (ccd.IsSupported())
            {
                topNode = ccd;
                lowerNode = ccd;
                // This is an assignment, not an OR, because CCD is the first candidate and useGpu
                // still holds Unknown.
                useGpu = GPUType.Generic;
            }
            else
            {
                ccd.Dispose();
            }

            DisplayDeviceBase intel;
            intel = new Solvimex.Display.Control.Intel.DisplayDeviceIntel();
            if (intel.IsSupported())
            {
                if (lowerNode != null)
                {
                    // Links the new node after the current tail.
                    lowerNode.nextInstance = intel;
                }
                lowerNode = intel;
                if (topNode == null)
                {
                    topNode = intel;
                }
                useGpu |= GPUType.Intel;
            }
            else
            {
                intel.Dispose();
            }

            DisplayDeviceBase nvidia = null;
            // The OS check picks which NVIDIA class is probed, so only one of the two is tried
            // here.
            if (WorkAroundFramework.GetNowOS() != OSType.XP)
            {
                nvidia = new Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA();
            }
            else
            {
                nvidia = new Solvimex.Display.Control.NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
            }
            if (nvidia.IsSupported())
            {
                if (lowerNode != null)
                {
                    lowerNode.nextInstance = nvidia;
                }
                lowerNode = nvidia;
                if (topNode == null)
                {
                    topNode = nvidia;
                }
                useGpu |= GPUType.nVIDIA;
            }
            else
            {
                 nvidia.Dispose();
            }

            DisplayDeviceBase amd;
            amd = new Solvimex.Display.Control.AMD.DisplayDeviceAMD();
            if (amd.IsSupported())
            {
                if (lowerNode != null)
                {
                    lowerNode.nextInstance = amd;
                }
                lowerNode = amd;
                if (topNode == null)
                {
                    topNode = amd;
                }
                useGpu |= GPUType.AMD;
            }
            else
            {
                amd.Dispose();
            }

            DisplayDeviceBase legacy;
            legacy = new Solvimex.Display.Control.Legacy.DisplayDeviceLegacy();
            if (legacy.IsSupported())
            {
                if (lowerNode != null)
                {
                    lowerNode.nextInstance = legacy;
                }
                // Legacy is the last candidate, so lowerNode need not move after it.
                if (topNode == null)
                {
                    topNode = legacy;
                }
                useGpu |= GPUType.Legacy;
            }
            else
            {
                legacy.Dispose();
            }

            if (topNode != null)
            {
                // Only the head records the combined flags read by GetUsedGPUType.
                topNode.useGPUType = useGpu;
            }
            return topNode;
        }

        public static IDisplayDevice CreateInstanceByRealGPU()
        {
            // Returns a single vendor node, not a chain: the first supported of Intel, NVIDIA,
            // legacy NVIDIA and AMD. Each rejected candidate is disposed before the next is built.
            // There is no OS check, so both NVIDIA classes can be tried. Exceptions are swallowed,
            // and whatever device holds at that point, possibly null, is returned.
            DisplayDeviceBase device = null;
            try
            {
                device = new Solvimex.Display.Control.Intel.DisplayDeviceIntel();
                if (device.IsSupported() == false)
                {
                    device.Dispose();
                    device = null;

                    device = new Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA();
                    if (device.IsSupported() == false)
                    {
                        device.Dispose();
                        device = null;
                        device = new Solvimex.Display.Control.NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
                        if (device.IsSupported() == false)
                        {
                            device.Dispose();
                            device = null;
                            device = new Solvimex.Display.Control.AMD.DisplayDeviceAMD();
                            if (device.IsSupported() == false)
                            {
                                device.Dispose();
                                device = null;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return device;
        }

        public static IDisplayDevice CreateInstanceByOS()
        {
            // Builds a chain from the CCD and Legacy back ends only, with the same linking and
            // flag rules as CreateInstance. Vendor back ends are never probed here.
            DisplayDeviceBase topNode;
            DisplayDeviceBase lowerNode;
            topNode = null;
            lowerNode = null;
            GPUType useGpu = GPUType.Unknown;
            DisplayDeviceBase ccd;

            ccd = new Solvimex.Display.Control.CCD.DisplayDeviceCCD();
            if (ccd.IsSupported())
            {
                topNode = ccd;
                lowerNode = ccd;
                useGpu = GPUType.Generic;
            }
            else
            {
                ccd.Dispose();
            }

            DisplayDeviceBase legacy;
            legacy = new Solvimex.Display.Control.Legacy.DisplayDeviceLegacy();
            if (legacy.IsSupported())
            {
                if (lowerNode != null)
                {
                    lowerNode.nextInstance = legacy;
                }
                if (topNode == null)
                {
                    topNode = legacy;
                }
                useGpu |= GPUType.Legacy;
            }
            else
            {
                legacy.Dispose();
            }

            if (topNode != null)
            {
                topNode.useGPUType = useGpu;
            }
            return topNode;
        }

        /// <summary>
        /// Decodes the first detailed timing block of an EDID into tm, which must be non-null
        /// because only its fields are assigned. Returns false, leaving tm untouched, when the
        /// array is null, shorter than 128 bytes, or lacks the fixed 8-byte header.
        /// </summary>
        public static bool GetPreferedModeFromEDID(byte[] edid, ref Solvimex.Display.DataType.TargetModeInfo tm)
        {
            // EDIDは128バイトであること
            // "00-FF-FF-FF-FF-FF-FF-00"
            if (edid != null && edid.Length >= 128)
            {
                if (edid[0] == 0x00 &&
                    edid[1] == 0xFF &&
                    edid[2] == 0xFF &&
                    edid[3] == 0xFF &&
                    edid[4] == 0xFF &&
                    edid[5] == 0xFF &&
                    edid[6] == 0xFF &&
                    edid[7] == 0x00)
                {
                    int le_pixel_rate, width, width_rb, height, height_rb;
                    float hsync_khz;
                    float vsync_hz;
                    // Bytes 54 and 55 hold the pixel clock little-endian in 10 kHz units. Example:
                    // bytes 0x02 and 0x3A give 0x3A*256 + 0x02 = 14850, that is 148.5 MHz.
                    le_pixel_rate = edid[55] * 256 + edid[54];

                    // Horizontal
                    int work_tmp;
                    work_tmp = edid[58];
                    // Shift binds tighter than |, so each 12-bit value is a low byte plus one
                    // nibble of byte 58 moved up. Example: byte 56 = 0x80, byte 57 = 0x18 and byte
                    // 58 = 0x71 give width = 0x80 | 0x700 = 1920 and width_rb = 0x18 | 0x100 =
                    // 280.
                    width = edid[56] | (work_tmp & 0xF0) << 4;
                    width_rb = edid[57] | (work_tmp & 0x0F) << 8;

                    hsync_khz = 0;
                    if ((width_rb + width) > 0)
                    {
                        // Line rate in kHz is pixel clock x 10 / total width: 14850 x 10 / (1920 +
                        // 280) = 67.5. A zero total leaves 0 instead of dividing by zero.
                        hsync_khz = (float)(le_pixel_rate * 10d / (width_rb + width));
                    }

                    // Vertical
                    work_tmp = edid[61];
                    // Same packing using byte 61. Bytes 59 = 0x38, 60 = 0x2D and 61 = 0x40 give
                    // height 1080 and height_rb 45.
                    height = edid[59] | (work_tmp & 0xF0) << 4;
                    height_rb = edid[60] | (work_tmp & 0x0F) << 8;

                    vsync_hz = 0;
                    if ((height_rb + height) > 0)
                    {
                        // Frame rate is line rate in Hz / total lines: 67500 / (1080 + 45) = 60.0.
                        // Zero lines leave 0.
                        vsync_hz = (float)(hsync_khz * 1000d / (height_rb + height));
                    }

                    tm.PixelRate = le_pixel_rate;

                    // Frequencies are stored as thousandths over 1000 after truncation to uint:
                    // 67.5 becomes 67500/1000 and 60 becomes 60000/1000. PixelRate keeps the raw
                    // 10 kHz units.
                    tm.hSyncFreq = new Solvimex.Display.DataType.Rational((uint)(hsync_khz * 1000d), 1000);
                    tm.vSyncFreq = new Solvimex.Display.DataType.Rational((uint)(vsync_hz * 1000d), 1000);

                    tm.ActiveSize = new Solvimex.Display.DataType.Region2D((uint)width, (uint)height);
                    // TotalSize adds the blanking back, giving 2200 x 1125 in the example.
                    tm.TotalSize = new Solvimex.Display.DataType.Region2D((uint)(width + width_rb), (uint)(height + height_rb));
                    tm.VideoStandard = 0;
                    tm.ScanLineOrdering = ScanlineOrdering.Unknown;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public virtual int GetSupportedMultiMonitorsCount()
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            // The preset 2 is returned when no node writes count; the status is otherwise ignored.
            int count = 2; // 標準で2台はサポートされている
            ret = CallGetSupportedMultiMonitorsCount(ref count);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainGetSupportedMultiMonitorsCount(ref count);
                }
            }
            return count;
        }
        public virtual int GetSupportedCloneMonitorsCount()
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            // Same preset and same handling as the multi-monitor count, for clone layouts.
            int count = 2; // 標準で2台はサポートされている
            ret = CallGetSupportedCloneMonitorsCount(ref count);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainGetSupportedCloneMonitorsCount(ref count);
                }
            }
            return count;
        }
        public virtual bool IsNeedNativeAPI()
        {
            DisplayErrorCode ret;
            DisplayDeviceBase next;
            bool isenable = false;
            ret = CallIsNeedNativeAPI(ref isenable);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    ret = next.ChainIsNeedNativeAPI(ref isenable);
                }
            }

            // Any final status other than Success, including a chain where every node declined,
            // reports false whatever isenable holds.
            if (DisplayErrorCode.Success != ret)
            {
                return false;
            }
            return isenable;
        }

        // このモジュールで使う場合はこの順番ソートする
        public virtual System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> GetComparerForIndexing()
        {
            System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> comparer = null;
            {
                DisplayDeviceBase next;
                DisplayErrorCode ret;
                ret = CallGetComparerForIndexing(ref comparer);
                if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
                {
                    // ここで使われるインスタンスは一番最後以外は基本クラスで処理する
                    if (nextInstance != null)
                    {
                        next = nextInstance;
                        ret = next.ChainGetComparerForIndexing(ref comparer);
                    }
                }
            }
            // Fallback when no node supplied a comparer. GetAllDisplayPaths sorts with whatever
            // this returns.
            if (comparer == null)
            {
                comparer = new DisplayPathInfoComparer(false);
            }
            return comparer;
        }

        // このモジュールで使う場合はこの順番ソートする
        public virtual System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> GetComparerForClone()
        {
            System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> comparer = null;
            {
                DisplayDeviceBase next;
                DisplayErrorCode ret;
                ret = CallGetComparerForClone(ref comparer);
                if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
                {
                    // ここで使われるインスタンスは一番最後以外は基本クラスで処理する
                    if (nextInstance != null)
                    {
                        next = nextInstance;
                        ret = next.ChainGetComparerForClone(ref comparer);
                    }
                }
            }
            if (comparer == null)
            {
                // Fallback clone ordering used when no node supplied a comparer.
                comparer = new DisplayPathInfoComparerForClone(false);
            }
            return comparer;
        }

        public virtual DisplayErrorCode GetMonitorPowerState(Solvimex.Display.DataType.DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            // Starts the walk at this node, which has the same effect as the inline pattern the
            // other public methods use.
            return this.ChainGetMonitorPowerState(path, ref capable, ref current);
        }

        public virtual DisplayErrorCode SetMonitorPowerState(Solvimex.Display.DataType.DisplayPathInfo path, PowerState state)
        {
            DisplayErrorCode ret;
            // The first node that does not decline sets the power state, and its code is returned.
            ret = CallSetMonitorPowerState(path, state);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    DisplayDeviceBase next;
                    next = nextInstance;
                    ret = next.ChainSetMonitorPowerState(path, state);
                }
            }
            return ret;
        }

        public virtual PowerControlFunction GetSupportedPowerControlFunction()
        {
            DisplayDeviceBase next;
            DisplayErrorCode ret;
            // None is returned when no node fills support; the status is ignored.
            PowerControlFunction support = PowerControlFunction.None;

            ret = CallGetSupportedPowerControlFunction(ref support);
            if (ret == DisplayErrorCode.NotSupport || ret == DisplayErrorCode.RequireNext)
            {
                if (nextInstance != null)
                {
                    next = nextInstance;
                    next.ChainGetSupportedPowerControlFunction(ref support);
                }
            }
            return support;
        }

        public virtual DisplayErrorCode SetTransaction(TransactionMode mode)
        {
            // The mode is recorded on this node before the chain runs, even if the walk then
            // fails, so RefreshTransaction will run Stop and Start again after a failed Start.
            nowTransactionMode = mode;
            return ChainSetTransaction(mode);
        }

        public string GPUName
        {
            get
            {
                // Enum name of gpuType, for example Generic from the constructor default.
                return ((GPUType)gpuType).ToString();
            }
        }

        /// <summary>
        /// 保存されたアイテムのうち、表示する出力がすべて接続されているもののキーを返す (ベンダー API の CallGetAvailableDisplays)
        /// </summary>
        protected DisplayErrorCode GetConnectedItemKeys(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            // Helper for subclasses' CallGetAvailableDisplays. Connections come from this node's
            // live CallGetAllDisplayPaths, not the snapshot. queryMultiPath is called with 0, 1, 2
            // and so on until it returns null.
            Solvimex.Display.DataType.DisplayItem all = new Solvimex.Display.DataType.DisplayItem();

            if (!isSupported)
            {
                // An unsupported node answers NotSupport before any enumeration, which lets the
                // chain move on.
                return DisplayErrorCode.NotSupport;
            }
            if (CallGetAllDisplayPaths(ref all) != DisplayErrorCode.Success)
            {
                // A failed enumeration is reported as Fail, which stops the walk at this node.
                return DisplayErrorCode.Fail;
            }

            Solvimex.Display.DataType.DisplayItem item;
            for (int i = 0; (item = queryMultiPath(i)) != null; i++)
            {
                // A key is added only for an item that is shown, has a non-empty key and at least
                // one path, and whose every path is unassigned (InvalidSourceID) or matches a
                // connected path by AdapterDevicePath and TargetID. Example: paths (a0, target 1)
                // and (a1, target 2, InvalidSourceID) qualify when a0/target 1 is connected. The
                // list is appended to, never cleared.
                if (item.IsShown && item.Key.Length > 0 && item.Count > 0 &&
                    item.All(path => path.SourceID == Solvimex.Display.DataType.DisplayPathInfo.InvalidSourceID ||
                                     all.Any(a => a.AdapterDevicePath == path.AdapterDevicePath && a.TargetID == path.TargetID)))
                {
                    keys.Add(item.Key);
                }
            }
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// Classifies a layout by path count and SourceIDs alone; it never returns the Swap12 or
        /// clone-variant topologies.
        /// </summary>
        public static Topology CalcTopology(Solvimex.Display.DataType.DisplayItem item)
        {
            int i;
            Topology ret;
            // 接続の数が0の場合
            if (item.Count < 1)
            {
                // Zero paths is reported as Single.
                return Topology.Single;
            }
            // 接続の数が1の場合
            if (item.Count == 1)
            {
                // With one path, INTERNAL and LVDS outputs give Single and any other connector
                // gives Single_External.
                if (item[0].OutputConnector != OutputTechnology.INTERNAL && item[0].OutputConnector != OutputTechnology.LVDS)
                {
                    return Topology.Single_External;
                }

                return Topology.Single;
            }

            // 接続の数が2以上の場合
            // SourceIDがすべて同じであればクローン、1つでも異なれば拡張
            // ソートされているという前提で先頭との比較
            ret = Topology.Clone;
            // Compares neighbours: any change means Extend. Equality is transitive, so Clone
            // results exactly when every SourceID is equal, whatever the order. Example: 0,0 gives
            // Clone; 0,0,1 gives Extend.
            for (i = 1; i < item.Count; i++)
            {
                if (item[i].SourceID != item[i - 1].SourceID)
                {
                    ret = Topology.Extend;
                    break;
                }
            }
            return ret;
        }

        public virtual void RefreshTransaction()
        {
            // Acts only when this node's last SetTransaction was Start. Stop then Start discards
            // and rebuilds every node's snapshots.
            if (nowTransactionMode == TransactionMode.Start)
            {
                SetTransaction(TransactionMode.Stop);
                SetTransaction(TransactionMode.Start);
            }
        }

        public virtual bool IsUseGenerator()
        {
            // Reports the flag set through the protected UseGenerator property.
            return useGenerator;
        }

        public virtual GPUType GetUsedGPUType()
        {
            // On a chain head from CreateInstance or CreateInstanceByOS this holds the OR of the
            // kept back ends' flags. Elsewhere it is Unknown unless a subclass changes it.
            return useGPUType;
        }

        public virtual GPUType GetGPUType()
        {
            return gpuType;
        }

        protected bool UseGenerator
        {
            get
            {
                return useGenerator;
            }
            set
            {
                useGenerator = value;
            }
        }

        protected static GPUType GetRealGPUType()
        {
            // Probes the four vendor back ends one at a time, ORs together the flag of each
            // supported one and disposes each probe. Unlike CreateInstance, both NVIDIA classes
            // are probed on every OS, and the legacy one adds nVIDIALegacy. An exception ends
            // probing but keeps the flags gathered so far.
            DisplayDeviceBase d = null;
            GPUType gputype = GPUType.Unknown;
            try
            {
                d = new Solvimex.Display.Control.Intel.DisplayDeviceIntel();
                if (d.IsSupported() == true) { gputype = GPUType.Intel; }
                d.Dispose();

                d = new Solvimex.Display.Control.NVIDIA.DisplayDeviceNVIDIA();
                if (d.IsSupported() == true) { gputype |= GPUType.nVIDIA; }
                d.Dispose();

                d = new Solvimex.Display.Control.NVIDIALEGACY.DisplayDeviceNVIDIALegacy();
                if (d.IsSupported() == true) { gputype |= GPUType.nVIDIALegacy; }
                d.Dispose();

                d = new Solvimex.Display.Control.AMD.DisplayDeviceAMD();
                if (d.IsSupported() == true) { gputype |= GPUType.AMD; }
                d.Dispose();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (d != null) { d.Dispose(); }
            }

            return gputype;
        }

        protected DisplayErrorCode GetCachedCurrentDisplay(ref Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag)
        {
            // Serves the snapshot when this node holds one, otherwise a live query on this node
            // only. ChainGetCurrentDisplay uses it so each node in the walk decides for itself.
            if (this.iscachedReady)
            {
                item.CopyFrom(cachedCurDisplayItem);
                flag = cachedCurFlag;
                return DisplayErrorCode.Success;
            }

            return this.CallGetCurrentDisplay(ref item, ref flag);
        }

        protected DisplayErrorCode GetCachedAllDisplayPaths(ref Solvimex.Display.DataType.DisplayItem item)
        {
            // Same rule for all paths, for use by subclasses.
            if (this.iscachedReady)
            {
                item.CopyFrom(cachedAllDisplayItem);
                return DisplayErrorCode.Success;
            }

            return this.CallGetAllDisplayPaths(ref item);
        }

        /// <summary>
        /// Fits each path's source mode to the display's preferred mode and returns whether the
        /// method marked an adjustment. Clone and non-clone layouts follow different rules below. A
        /// preferred mode with a zero width or height is replaced with 1024x768 at 60 Hz in both.
        /// </summary>
        protected bool RoundResolution(ref Solvimex.Display.DataType.DisplayItem item)
        {
            int i;
            bool ret = false;
            {
                Solvimex.Display.DataType.DisplayItem item_cp;
                item_cp = item;
                // Non-clone branch: each path is fitted on its own, and changed paths are laid out
                // left to right.
                if (item_cp.TopologyId != Topology.Clone)
                {
                    uint startX;
                    startX = 0;
                    // いろいろ変更する
                    for (i = 0; i < item.Count; i++)
                    {
                        Solvimex.Display.DataType.TargetModeInfo tm = null;
                        tm = GetPreferredMode(item[i]);
                        Solvimex.Display.DataType.DisplayItem item_cp_2;
                        if (tm.ActiveSize.X == 0 || tm.ActiveSize.Y == 0)
                        {
                            // このディスプレイは"Generic PnP Monitor"の可能性が高い。
                            // "Generic PnP Monitor"が抜けているとき、例えばXGA(1024*768)@60hzにすると、シフトする場合がある
                            // これを防ぐ意味でデフォルトMode(XGA:1024*768)を当てる
                            tm.ActiveSize = new Solvimex.Display.DataType.Region2D(1024, 768);
                            tm.vSyncFreq = new Solvimex.Display.DataType.Rational(60, 1);
                        }

                        // 指定された解像度もしくは自動設定された解像度が推奨解像度より小さい場合、
                        // 指定された解像度もしくは自動設定された解像度で設定する
                        item_cp_2 = item;
                        // With a requested resolution, a path keeps it when it fits within the
                        // preferred size in both dimensions. Otherwise width, height and refresh
                        // take the preferred values, and the pixel format is kept. Example:
                        // 2560x1440 requested on a display preferring 1920x1080 becomes 1920x1080.
                        if (item_cp_2.IsSourceResolution)
                        {
                            Solvimex.Display.DataType.DisplayItem item_cp_3;
                            item_cp_3 = item;
                            item_cp_2 = item;
                            if (item_cp_3[i].SourceMode.Width <= tm.ActiveSize.X && item_cp_2[i].SourceMode.Height <= tm.ActiveSize.Y)
                            {
                                //SourceMode指定で方法あり
                                //跳ね返った値がtmで返ってくるので、item[]に対して上書きの処理は不要
                            }
                            else
                            {
                                item[i].SourceMode.Width = tm.ActiveSize.X;
                                item[i].SourceMode.Height = tm.ActiveSize.Y;
                                item[i].RefreshRate = tm.vSyncFreq;
                                ret = true;
                            }
                        }
                        else
                        {
                            // Without a requested resolution, every path takes its preferred size
                            // and refresh at 32 bpp, so ret becomes true for any non-empty item.
                            item[i].SourceMode.Width = tm.ActiveSize.X;
                            item[i].SourceMode.Height = tm.ActiveSize.Y;
                            item[i].SourceMode.PixelFormat = ColorFormat._32bpp;
                            item[i].RefreshRate = tm.vSyncFreq;
                            ret = true;
                        }
                        // ret is never reset inside the loop, so once one path changes, that path
                        // and each later one get a new Position.
                        if (ret)
                        {
                            item[i].SourceMode.Position = new Solvimex.Display.DataType.PointL((int)startX, 0);
                        }
                        // Only Extend advances x, and unchanged paths still add their width. Every
                        // repositioned path of any other non-clone topology lands at the origin.
                        // Example: Extend with changed widths 1920 and 1280 gives x = 0 and 1920.
                        if (item.TopologyId == Topology.Extend)
                        {
                            startX += item[i].SourceMode.Width;
                        }
                    }
                    if (ret)
                    {
                        // Marks the item so its adjusted sizes count as requested values from here
                        // on.
                        item.IsSourceResolution = true;
                    }
                }
                else
                {
                    if (item_cp.Count < 2)
                    {
                        // A clone with fewer than two paths is left untouched and reported as
                        // unchanged.
                        return false;
                    }

                    bool flag = false;
                    Solvimex.Display.DataType.Rational hz;

                    Solvimex.Display.DataType.DisplayItem item_cp_2;
                    item_cp_2 = item;
                    if (item_cp_2.IsSourceResolution)
                    {
                        // 引数のシリアルに設定値がある場合
                        Solvimex.Display.DataType.Rational hz_tmp;
                        // Path 0's requested size and refresh are the reference. The loop then
                        // tracks the smallest preferred width, height and rounded refresh over
                        // paths 1 and up, starting from that reference.
                        uint width = item[0].SourceMode.Width;
                        uint height = item[0].SourceMode.Height;
                        hz_tmp = item[0].RefreshRate;
                        hz = hz_tmp;

                        uint startX_tmp = width;
                        uint height_tmp = height;
                        Solvimex.Display.DataType.Rational hz_tmp_2 = hz_tmp;

                        for (i = 1; i < item.Count; i++)
                        {
                            Solvimex.Display.DataType.TargetModeInfo tm;
                            tm = GetPreferredMode(item[i]);
                            if (tm.ActiveSize.X == 0 || tm.ActiveSize.Y == 0)
                            {
                                // このディスプレイは"Generic PnP Monitor"の可能性が高い。
                                tm.ActiveSize = new Solvimex.Display.DataType.Region2D(1024, 768);
                                tm.vSyncFreq = new Solvimex.Display.DataType.Rational(60, 1);
                            }

                            if (tm.ActiveSize.X < startX_tmp)
                            {
                                startX_tmp = tm.ActiveSize.X;
                            }
                            if (tm.ActiveSize.Y < height_tmp)
                            {
                                height_tmp = tm.ActiveSize.Y;
                            }
                            if (tm.vSyncFreq.RefreshRateRounded < hz_tmp_2.RefreshRateRounded)
                            {
                                hz_tmp_2 = tm.vSyncFreq;
                            }
                        }
                        // The fallback applies when any later display prefers something smaller or
                        // slower than path 0's request. Example: 1920x1080 at 60 requested while a
                        // second display prefers 1366x768; 1366 < 1920, so every path becomes
                        // 1024x768 at 60 Hz and 32 bpp.
                        if (startX_tmp < width || height_tmp < height || hz_tmp_2.RefreshRateRounded < hz.RefreshRateRounded)
                        {
                            flag = true;
                        }

                        // 指定された解像度が推奨解像度を超える場合、XGAで再設定する
                        if (flag)
                        {
                            for (i = 0; i < item.Count; i++)
                            {
                                item[i].SourceMode.Width = 1024;
                                item[i].SourceMode.Height = 768;
                                item[i].SourceMode.PixelFormat = ColorFormat._32bpp;

                                Solvimex.Display.DataType.Rational hz_tmp_3;
                                hz_tmp_3 = new Solvimex.Display.DataType.Rational(60, 1);

                                item[i].RefreshRate = hz_tmp_3;
                            }
                            item.IsSourceResolution = true;
                            ret = true;
                        }
                    }
                    // 入力解像度が無い場合，推奨解像度がすべて一致すればそれを使い、異なればXGAにする
                    else
                    {
                        // No requested resolution: path 0's preferred mode is the candidate, and
                        // every other path must match it in width, height and rounded refresh.
                        uint width_t = 0;
                        uint height_t = 0;
                        Solvimex.Display.DataType.Rational hz_t;
                        hz_t = new Solvimex.Display.DataType.Rational(0, 1);

                        for (i = 0; i < item.Count; i++)
                        {
                            Solvimex.Display.DataType.TargetModeInfo tm;
                            tm = GetPreferredMode(item[i]);
                            if (tm.ActiveSize.X == 0 || tm.ActiveSize.Y == 0)
                            {
                                // このディスプレイは"Generic PnP Monitor"の可能性が高い。
                                tm.ActiveSize = new Solvimex.Display.DataType.Region2D(1024, 768);
                                tm.vSyncFreq = new Solvimex.Display.DataType.Rational(60, 1);
                            }

                            if (i == 0)
                            {
                                width_t = tm.ActiveSize.X;
                                height_t = tm.ActiveSize.Y;
                                hz_t = tm.vSyncFreq;
                                flag = true;
                            }
                            else
                            {
                                if (width_t == tm.ActiveSize.X && height_t == tm.ActiveSize.Y && hz_t.RefreshRateRounded == tm.vSyncFreq.RefreshRateRounded)
                                {
                                }
                                else
                                {
                                    // The first mismatch sets ret and stops comparing, and the
                                    // 1024x768 fallback below then applies to every path.
                                    ret = true;
                                    break;
                                }
                            }
                        }

                        if (ret)
                        {
                            for (i = 0; i < item.Count; i++)
                            {
                                item[i].SourceMode.Width = 1024;
                                item[i].SourceMode.Height = 768;
                                item[i].SourceMode.PixelFormat = ColorFormat._32bpp;
                                Solvimex.Display.DataType.Rational hz_tmp;
                                hz_tmp = new Solvimex.Display.DataType.Rational(60, 1);

                                item[i].RefreshRate = hz_tmp;
                            }
                            item.IsSourceResolution = true;
                        }
                        else if (flag)
                        {
                            // All preferred modes agree, so each path gets that shared mode at 32
                            // bpp. ret stays false on this route; only the fallback sets it.
                            for (i = 0; i < item.Count; i++)
                            {
                                item[i].SourceMode.Width = width_t;
                                item[i].SourceMode.Height = height_t;
                                item[i].SourceMode.PixelFormat = ColorFormat._32bpp;
                                item[i].RefreshRate = hz_t;
                            }
                            item.IsSourceResolution = true;
                        }
                    }
                }
            }
            return ret;
        }

        protected DisplayErrorCode GetEDIDFromRegistry(Solvimex.Display.DataType.TargetDeviceName tdn, ref byte[] edid)
        {
            const string MAIN_KEY_NAME = "SYSTEM\\CurrentControlSet\\Enum\\DISPLAY";

            // Pulls the two segments after "DISPLAY#" out of the monitor device path. Example:
            // \\?\DISPLAY#ABC0001#4&1a&0&UID1#{x} gives group 1 "ABC0001" and group 2
            // "4&1a&0&UID1". The greedy groups backtrack until the last two '#' separators fit the
            // pattern.
            Regex r = new Regex(".*DISPLAY#(.*)#(.*)#");
            Match m = r.Match(tdn.MonitorDevicePath);

            if (m.Success && m.Groups.Count > 2)
            {
                string mode_name = m.Groups[1].Value;
                string uid = m.Groups[2].Value;
                string sub_key_name = "";
                RegistryKey rootKey, modeKey;

                // Builds the key SYSTEM\CurrentControlSet\Enum\DISPLAY\<group 1>\<group 2>\Device
                // Parameters under HKEY_LOCAL_MACHINE, which is then opened read-only.
                sub_key_name = string.Format("{0}\\{1}\\{2}\\Device Parameters", MAIN_KEY_NAME, mode_name, uid);

                rootKey = Registry.LocalMachine;
                modeKey = rootKey.OpenSubKey(sub_key_name, false);
                // ここから先はサブキー
                if (modeKey != null)
                {
                    // The EDID value is taken as raw bytes and the key is closed. A missing value
                    // leaves edid null and leads to Fail, as do a missing key and a path that does
                    // not match the pattern.
                    edid = (byte[])modeKey.GetValue("EDID");
                    modeKey.Close();

                    if (edid != null)
                    {
                        return DisplayErrorCode.Success;
                    }
                }
            }
            return DisplayErrorCode.Fail;
        }

        // デストラクタ
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path does work here: it releases the successor chain. Subclasses
            // can override this to add their own cleanup.
            if (disposing)
            {
                this.DisposeChain();
            }
        }

        public void Dispose()
        {
            // Runs the disposing path and then suppresses finalization for this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
