/*
 * Provides the base for a chain of display-driver back ends, each a derived class of
 * DisplayDevice, linked through nextInstance. Most public operations first call this instance's
 * abstract Call* hook. If that hook returns NotSupport or RequireNext, the request moves down the
 * chain through the private Chain* methods, so the first device that gives any other code decides
 * the result. CreateInstance probes the CCD, Intel, NVIDIA, AMD and legacy back ends in that
 * order, links the ones that report support, and returns the head. SetTransaction(Start) makes
 * each device keep a snapshot of its all-paths and current-display results, which later reads
 * serve until Stop. Static helpers judge the topology, read a timing from an EDID block, and pull
 * requested resolutions back to each monitor's preferred mode.
 */
using System;
using System.Collections.Generic;

using Solvimex.Display.Type;
using Solvimex.Display;
using Solvimex.Display.Control.CCD;
using Solvimex.Display.Control.NVIDIA;
using Solvimex.Display.Control.NVIDIALEGACY;
using Solvimex.Display.Control.AMD;
using Solvimex.Display.Control.Intel;
using Solvimex.Display.Control.Legacy;
using System.Runtime.InteropServices;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control
{
    abstract partial class DisplayDevice : IDisplayDevice, IDisposable
    {
        /// <summary>
        /// すべてのモニタ情報
        /// </summary>
        private DisplayItem cachedAllDisplayItem;
        /// <summary>
        /// 現在の出力モードにおけるモニタ情報
        /// </summary>
        private DisplayItem cachedCurDisplayItem;
        /// <summary>
        /// 現在の出力モードにおけるモニタ情報のフラグ
        /// </summary>
        private DisplayProcFlag cachedCurFlag;
        /// <summary>
        /// 取得済みフラグ
        /// </summary>
        private bool iscachedReady;

        /// <summary>
        /// ドライバレベルトランザクションモードの設定値
        /// </summary>
        protected TransactionMode nowTransactionMode;

        /// <summary>
        /// ジェネレータ使用
        /// </summary>
        private bool useGenerator;

        #region 派生クラスより参照する領域

        /// <summary>
        /// 次の実体
        /// </summary>
        protected DisplayDevice nextInstance;

        /// <summary>
        /// サポート状況
        /// </summary>
        protected bool isSupported;

        /// <summary>
        /// 現在のGPUデバイス
        /// </summary>
        protected GPUType gpuType;

        /// <summary>
        /// 現在使用しているGPUデバイス。
        /// 仮想デバイスを含む可能性がある。
        /// </summary>
        protected GPUType useGPUType;

        /// <summary>
        /// マルチモニタ接続時の最大数
        /// </summary>
        protected int MaxMultiMonitor;

        #endregion

        #region メソッドの内部実装
        /// <summary>
        /// 現在のディスプレイモードを変更する
        /// </summary>
        /// <param name="item">登録されたディスプレイ集合体</param>
        /// <param name="flag">処理上のフラグ</param>
        /// <returns>終了コード</returns>
        protected abstract DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag);
        /// <summary>
        /// プライマリ解像度を変更する
        /// </summary>
        /// <param name="item">モニタ値の集合体</param>
        /// <returns>終了コード</returns>
        protected abstract DisplayErrorCode CallSetPrimaryResolution(DisplayItem item);
        /// <summary>
        /// 現在のディスプレイ情報を取得する
        /// </summary>
        /// <param name="item">受信用アドレス</param>
        /// <param name="flag">内部フラグ</param>
        /// <returns>取得できたか否か</returns>
        protected abstract DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag);
        /// <summary>
        /// すべてのディスプレイ情報を取得する
        /// </summary>
        /// <param name="item">受信用アドレス</param>
        /// <returns>取得できたか否か</returns>
        protected abstract DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item);
        /// <summary>
        /// 使用可能なすべてのディスプレイ名を取得する
        /// </summary>
        /// <param name="queryMultiPath">要求方法</param>
        /// <param name="keys">システム上のデバイス名</param>
        /// <returns>取得できたか否か</returns>
        protected abstract DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys);
        /// <summary>
        /// ディスプレイのEDIDの内容を取得する
        /// </summary>
        /// <param name="path">ディスプレイを特定する情報</param>
        /// <param name="edid">EDIDを受信するバッファ</param>
        /// <returns>取得できたか否か</returns>
        protected abstract DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid);
        /// <summary>
        /// 推奨の画面モードを取得する
        /// </summary>
        /// <param name="path">ディスプレイを特定する情報</param>
        /// <param name="mode">推奨の画面モード</param>
        /// <returns>取得できたか否か</returns>
        protected abstract DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode);
        /// <summary>
        /// ターゲットに対して、I2C通信で読み込みを実行する
        /// </summary>
        protected abstract DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer);
        /// <summary>
        /// ターゲットに対して、I2C通信で書き込みを実行する
        /// </summary>
        protected abstract DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer);
        /// <summary>
        /// ターゲットに対して、AUX通信で読み込みを実行する
        /// </summary>
        protected abstract DisplayErrorCode CallReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype);
        /// <summary>
        /// ターゲットに対して、AUX通信で書き込みを実行する
        /// </summary>
        protected abstract DisplayErrorCode CallWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype);
        /// <summary>
        /// ガンマRAMPをドライバに設定する
        /// </summary>
        protected abstract DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path);
        /// <summary>
        /// ガンマRAMPをドライバから取得する
        /// </summary>
        protected abstract DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path);
        /// <summary>
        /// ドライバがサポートする同時接続数を取得する
        /// </summary>
        protected abstract DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count);
        /// <summary>
        /// ドライバがOpenDisplayを必要とするかを取得する
        /// </summary>
        protected abstract DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable);
        /// <summary>
        /// ドライバから比較インタフェースを取得する
        /// </summary>
        protected abstract DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer);
        /// <summary>
        /// ドライバから比較インタフェースを取得する
        /// </summary>
        protected abstract DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer);
        /// <summary>
        /// ターゲットの電源状況を取得する
        /// </summary>
        protected abstract DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current);
        /// <summary>
        /// ターゲットの電源状況を設定する
        /// </summary>
        protected abstract DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state);
        /// <summary>
        /// ドライバ独自の電源にたいする設定手段を取得する
        /// </summary>
        protected abstract DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support);
        #endregion

        #region オブジェクトのヘルパメソッド

        /// <summary>プロトコルなしのパス情報を作成する</summary>
        protected string MakeAdapterDevicePath(int i, string signature)
        {
            // Builds the index form of a device path by appending the decimal index to the
            // signature; for example, signature "X" and index 3 give "X3". GetAdapterDevicePath
            // turns that string back into 3.
            return signature + i.ToString();
        }

        /// <summary>プロトコルなしのパス情報をインデックスに変換する</summary>
        protected int GetAdapterDevicePath(string path, string signature)
        {
            // プロトコルを取り除く
            int rc = -1;
            // A path that does not begin with the signature is not parsed and yields -1.
            if (path.StartsWith(signature))
            {
                // Removes the signature prefix so that only the index text is left; for example,
                // "X12" with signature "X" leaves "12".
                string temp = path.Remove(0, signature.Length);
                try
                {
                    // Only the remaining text is parsed. A tail that is not a number, such as the
                    // "1a" left from "X1a", raises the FormatException caught below.
                    rc = int.Parse(temp);
                }
                catch (System.FormatException)
                {
                    // An unparsable tail gives -1, the same value as a missing prefix, so a caller
                    // cannot tell these two cases apart from the result.
                    rc = -1;
                }
            }
            // Returns the parsed index, or -1 when the path does not match.
            return rc;
        }

        /// <summary>
        /// プライマリとセカンダリの結合するパスを整合する
        /// </summary>
        protected void SwapDisplayPathInfo(ref DisplayItem item)
        {
            // With fewer than two entries there is no primary and secondary pair to align, so the
            // item is left exactly as it came in.
            if (item.Count >= 2)
            {
                // プライマリとセカンダリをすり替える
                DisplayPathInfo primary = new DisplayPathInfo();
                // primary and secondary receive entries from the item below; these starting values
                // are always overwritten.
                DisplayPathInfo secondary = new DisplayPathInfo();

                // path only supplies the second entry's position for the branch test below.
                DisplayPathInfo path = new DisplayPathInfo();
                // tmpid holds one source ID while the two IDs are exchanged.
                int tmpid;

                // The branch depends on whether the second entry already sits at the origin (X and
                // Y both 0). If it does, the order is kept; if not, the two entries trade places.
                path = item[1];
                // ソースリゾリューションを適用する情報
                if (path.SourceMode.Position.X == 0 && item[1].SourceMode.Position.Y == 0)
                {
                    // ソースリゾリューションは、プライマリとセカンダリの位置で補正されるため
                    // そのままでOKとする
                    primary = item[0];
                    // The second entry is at the origin, so index 0 stays primary and index 1
                    // stays secondary.
                    secondary = item[1];
                    // Marks the item as carrying source resolutions in the kept order.
                    // RoundResolution later reads this flag to decide whether source sizes are
                    // compared or simply overwritten.
                    item.IsSourceResolution = true;
                }
                else
                {

                    // デスクトップトポロジ解像度情報
                    // プライマリとセカンダリの位置を入れ替える
                    primary = item[1];
                    // The second entry is not at the origin, so the entry at index 1 becomes
                    // primary and the entry at index 0 becomes secondary.
                    secondary = item[0];
                    // ソースIDを入れ替える
                    // Windows上の動作と等価とするためにこのような処理にしています
                    tmpid = (int)primary.SourceID;
                    // Each swapped entry takes the source ID of the slot it moves into. For
                    // example, if entry 0 has SourceID 0 and entry 1 has SourceID 1, the new
                    // primary (old entry 1) ends with 0 and the new secondary (old entry 0) ends
                    // with 1.
                    primary.SourceID = secondary.SourceID;
                    // Completes the exchange with the value saved from the new primary.
                    secondary.SourceID = (uint)tmpid;
                    // Marks the item as not carrying trusted source resolutions. RoundResolution
                    // will then replace each source size with the preferred mode.
                    item.IsSourceResolution = false;
                }

                // The primary is forced to the origin in every case, whatever position it had
                // before.
                PointL prim_position = new PointL(0, 0);
                // The primary's width, height and pixel format are kept; only its position changes
                // to (0, 0).
                SourceModeInfo primSrcModeInfo = new SourceModeInfo(primary.SourceMode.Width, primary.SourceMode.Height, primary.SourceMode.PixelFormat, prim_position);
                // Stores the rebuilt source mode back on the primary.
                primary.SourceMode = primSrcModeInfo;

                // ここまでは以下の条件を踏んでいるという前提
                // 1. プライマリは原点
                // プライマリはそもそも原点にいることが前提であること
				// Primary、Secondaryを入れ替えるケースはSwap12の解像度・Positionを取得するときだけなのでセカンダリの項目は絶対に正しく入ってくるのでここで変更しなくてもOK

                // セカンダリは横方向に配置する
                uint wtmp = secondary.SourceMode.Width;
                // The secondary is always placed on the same row (Y = 0) right of the primary,
                // keeping its own size and pixel format.
                PointL secondPosition = new PointL((int)primary.SourceMode.Width, 0);
                // The secondary keeps its own size and pixel format and starts where the primary
                // ends. For example, a 1920x1080 primary puts a 1280x1024 secondary at (1920, 0).
                SourceModeInfo smodeinfo = new SourceModeInfo(wtmp, secondary.SourceMode.Height, secondary.SourceMode.PixelFormat, secondPosition);
                // Stores the moved source mode back on the secondary.
                secondary.SourceMode = smodeinfo;

                // Writes both entries back so the caller's item (passed by ref) holds the aligned
                // pair at indexes 0 and 1.
                item[0] = primary;
                // Entries past index 1 are not touched.
                item[1] = secondary;
            }
        }
        #endregion

        #region チェーン形式で実装されたメソッド
        /// <summary>
        /// 現在のディスプレイモードを変更する
        /// </summary>
        /// <param name="item">登録されたディスプレイ集合体</param>
        /// <returns>終了コード</returns>
        private DisplayErrorCode ChainSetCurrentDisplay(DisplayItem item,ref DisplayProcFlag flag)
        {
            // This device's hook runs first. NotSupport and RequireNext both mean "let the next
            // device try". Any other code, including a failure, ends the walk and is returned
            // unchanged.
            DisplayErrorCode rc = CallSetCurrentDisplay(item,ref flag);

            // Only the two pass-on codes forward the request; any other code stops here.
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                // Reads the link once into a local, then tests and uses that local.
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The next device's result replaces this one's. If every device declines, the
                    // caller gets the last device's NotSupport or RequireNext.
                    rc = next.ChainSetCurrentDisplay(item,ref flag);
                }
            }
            // Returns the code of the device that handled the request, or of the last device that
            // declined it.
            return rc;
        }

        /// <summary>
        /// プライマリ解像度を変更する
        /// </summary>
        /// <param name="item">登録されたディスプレイ集合体</param>
        /// <returns>終了コード</returns>
        private DisplayErrorCode ChainSetPrimaryResolution(DisplayItem item)
        {
            // Uses the same forwarding rule as ChainSetCurrentDisplay, with no cache involvement.
            DisplayErrorCode rc = CallSetPrimaryResolution(item);

            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Recursion continues until a device gives a code other than NotSupport or
                    // RequireNext, or the chain ends.
                    rc = next.ChainSetPrimaryResolution(item);
                }
            }
            return rc;
        }

        /// <summary>
        /// 現在のディスプレイ情報を取得する
        /// </summary>
        /// <param name="item">受信用アドレス</param>
        /// <param name="flag">内部フラグ</param>
        /// <returns>取得できたか否か</returns>
        private DisplayErrorCode ChainGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            // Goes through GetCachedCurrentDisplay, so a device with an active snapshot answers
            // from it instead of calling its driver. Each device in the chain consults its own
            // snapshot.
            DisplayErrorCode rc = GetCachedCurrentDisplay(ref item, ref flag);
            // A device with a snapshot always reports Success, so the walk stops at the first
            // device that has one.
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Passes the same item and flag by ref, so the handling device fills the
                    // caller's storage directly.
                    rc = next.ChainGetCurrentDisplay(ref item, ref flag);
                }
            }
            return rc;
        }

        /// <summary>
        /// すべてのディスプレイ情報を取得する
        /// </summary>
        /// <param name="item">受信用アドレス</param>
        /// <returns>取得できたか否か</returns>
        private DisplayErrorCode ChainGetAllDisplayPaths(ref DisplayItem item)
        {
            DisplayErrorCode rc;
            // While this device holds a snapshot, the answer comes only from it; the driver is not
            // called and the rest of the chain is not asked.
            if (iscachedReady)
            {
                // Fills the caller's item from the snapshot taken at SetTransaction(Start).
                item.CopyFrom(cachedAllDisplayItem);
                rc = DisplayErrorCode.Success;
            }
            else
            {
                // Without a snapshot, this device's hook is asked, and the request is forwarded on
                // decline as in the other chain methods.
                rc = CallGetAllDisplayPaths(ref item);
                if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
                {
                    DisplayDevice next = nextInstance;
                    if (null != next)
                    {
                        // Each next device again checks its own snapshot first.
                        rc = next.ChainGetAllDisplayPaths(ref item);
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// 使用可能なすべてのディスプレイ名を取得する
        /// </summary>
        /// <param name="queryMultiPath">要求方法</param>
        /// <param name="keys">システム上のデバイス名</param>
        /// <returns>取得できたか否か</returns>
        private DisplayErrorCode ChainGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            // Fills the caller's list of device names, using the query mode to choose how paths
            // are enumerated.
            DisplayErrorCode rc = CallGetAvailableDisplays(queryMultiPath, ref keys);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the same list by ref, so only the device that handles the request
                    // adds names to it.
                    rc = next.ChainGetAvailableDisplays(queryMultiPath, ref keys);
                }
            }
            return rc;
        }

        /// <summary>
        /// ディスプレイのEDIDの内容を取得する
        /// </summary>
        /// <param name="path">ディスプレイを特定する情報</param>
        /// <param name="edid">EDIDを受信するバッファ</param>
        /// <returns>取得できたか否か</returns>
        private DisplayErrorCode ChainGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            // Fills the caller's byte list with the EDID of the path's monitor.
            DisplayErrorCode rc = CallGetEDID(path, ref edid);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The list is shared along the chain, so anything a declining device already
                    // added stays in it.
                    rc = next.ChainGetEDID(path, ref edid);
                }
            }
            return rc;
        }

        /// <summary>
        /// 推奨の画面モードを取得する
        /// </summary>
        /// <param name="path">ディスプレイを特定する情報</param>
        /// <param name="mode">推奨の画面モード</param>
        /// <returns>取得できたか否か</returns>
        private DisplayErrorCode ChainGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // Asks this device's driver for the path's preferred timing.
            DisplayErrorCode rc = CallGetPreferredMode(path, ref mode);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the request to the next device's hook on decline.
                    rc = next.CallGetPreferredMode(path, ref mode);
                }
            }
            return rc;
        }

        /// <summary>
        /// ターゲットに対して、I2C通信で読み込みを実行する
        /// </summary>
        private DisplayErrorCode ChainReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer)
        {
            // Reads length bytes from the I2C address and subaddress of the path's target into
            // buffer.
            DisplayErrorCode rc = CallReadI2C(path, address, subaddress, length, ref buffer);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The forwarded call passes the same address, subaddress, length and buffer.
                    rc = next.ChainReadI2C(path, address, subaddress, length, ref buffer);
                }
            }
            return rc;
        }

        /// <summary>
        /// ターゲットに対して、I2C通信で書き込みを実行する
        /// </summary>
        private DisplayErrorCode ChainWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        {
            // Writes the buffer to the I2C address and subaddress of the path's target.
            DisplayErrorCode rc = CallWriteI2C(path, address, subaddress, buffer);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The forwarded call writes the same buffer.
                    rc = next.ChainWriteI2C(path, address, subaddress, buffer);
                }
            }
            return rc;
        }

        /// <summary>
        /// ターゲットに対して、AUX通信で読み込みを実行する
        /// </summary>
        private DisplayErrorCode ChainReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype)
        {
            // Reads length bytes at the AUX address into buffer, using the given operation type.
            DisplayErrorCode rc = CallReadAUX(path, address, length, ref buffer, optype);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The forwarded call keeps the same operation type and buffer.
                    rc = next.ChainReadAUX(path, address, length, ref buffer, optype);
                }
            }
            return rc;
        }

        /// <summary>
        /// ターゲットに対して、AUX通信で書き込みを実行する
        /// </summary>
        private DisplayErrorCode ChainWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype)
        {
            // Writes buffer to the AUX address with the given operation type.
            DisplayErrorCode rc = CallWriteAUX(path, address, buffer, optype);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the same write to the next device on decline.
                    rc = next.ChainWriteAUX(path, address, buffer, optype);
                }
            }
            return rc;
        }

        /// <summary>
        /// ガンマRAMPをドライバに設定する
        /// </summary>
        private DisplayErrorCode ChainSetGammaRamp(DisplayPathInfo path)
        {
            // Applies the gamma ramp held in path to the driver.
            DisplayErrorCode rc = CallSetGammaRamp(path);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the same path to the next device on decline.
                    rc = next.ChainSetGammaRamp(path);
                }
            }
            return rc;
        }

        /// <summary>
        /// ガンマRAMPをドライバから取得する
        /// </summary>
        private DisplayErrorCode ChainGetGammaRamp(ref DisplayPathInfo path)
        {
            // path is passed by ref so that the handling hook can fill in the ramp it reads.
            DisplayErrorCode rc = CallGetGammaRamp(ref path);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The next device writes into the same caller-owned path.
                    rc = next.ChainGetGammaRamp(ref path);
                }
            }
            return rc;
        }

        /// <summary>
        /// Asks the chain how many monitors the driver can drive at the same time.
        /// </summary>
        private DisplayErrorCode ChainGetSupportedMultiMonitorsCount(ref int count)
        {
            // count keeps the caller's starting value unless a hook writes to it.
            DisplayErrorCode rc = CallGetSupportedMultiMonitorsCount(ref count);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the caller's count by ref on decline.
                    rc = next.ChainGetSupportedMultiMonitorsCount(ref count);
                }
            }
            return rc;
        }
        /// <summary>
        /// ドライバがOpenDisplayを必要とするかを取得する
        /// </summary>
        /// <param name="isenable">必要な場合にTrue、不要な場合にFalse</param>
        /// <returns>終了コード</returns>
        private DisplayErrorCode ChainIsNeedNativeAPI(ref bool isenable)
        {
            // Asks the chain whether the driver needs the native API.
            DisplayErrorCode rc = CallIsNeedNativeAPI(ref isenable);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the same flag by ref on decline.
                    rc = next.ChainIsNeedNativeAPI(ref isenable);
                }
            }
            return rc;
        }

        /// <summary>
        /// ドライバから比較インタフェースを取得する
        /// </summary>
        private DisplayErrorCode ChainGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            // Lets the driver supply its own comparer for ordering paths.
            DisplayErrorCode rc = CallGetComparerForIndexing(ref comparer);

            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // A declining device may leave comparer null; GetComparerForIndexing supplies
                    // a default comparer in that case.
                    rc = next.ChainGetComparerForIndexing(ref comparer);
                }
            }
            return rc;
        }

        /// <summary>
        /// ドライバから比較インタフェースを取得する
        /// </summary>
        private DisplayErrorCode ChainGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            // Lets the driver supply its own comparer for clone grouping.
            DisplayErrorCode rc = CallGetComparerForClone(ref comparer);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the request on decline; GetComparerForClone handles a comparer
                    // still null at the end.
                    rc = next.ChainGetComparerForClone(ref comparer);
                }
            }
            return rc;
        }

        /// <summary>
        /// ターゲットの電源状況を取得する
        /// </summary>
        private DisplayErrorCode ChainGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            // Reads the power states the target supports (capable) and is in now (current).
            DisplayErrorCode rc = CallGetMonitorPowerState(path, ref capable, ref current);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Both power values are passed by ref, so the handling device writes the
                    // caller's variables.
                    rc = next.ChainGetMonitorPowerState(path, ref capable, ref current);
                }
            }
            return rc;
        }
        /// <summary>
        /// ターゲットの電源状況を設定する
        /// </summary>
        private DisplayErrorCode ChainSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            // Sets the target's power state through the first device that accepts the request.
            DisplayErrorCode rc = CallSetMonitorPowerState(path, state);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the same state to the next device on decline.
                    rc = next.ChainSetMonitorPowerState(path, state);
                }
            }
            return rc;
        }
        /// <summary>
        /// ドライバ独自の電源にたいする設定手段を取得する
        /// </summary>
        private DisplayErrorCode ChainGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            // Reads which driver-specific power controls are available.
            DisplayErrorCode rc = CallGetSupportedPowerControlFunction(ref support);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Forwards the caller's value by ref on decline.
                    rc = next.ChainGetSupportedPowerControlFunction(ref support);
                }
            }
            return rc;
        }


        /// <summary>
        /// ディスプレイモードへの処理におけるトランザクションを制御する
        /// </summary>
        /// <param name="mode">制御モード</param>
        /// <returns>終了コード</returns>
        private DisplayErrorCode ChainSetTransaction(TransactionMode mode)
        {
            // Starts as Fail. It becomes Success only for Stop, or for a Start whose two snapshot
            // reads both succeed. Any other mode leaves it Fail at this level.
            DisplayErrorCode rc = DisplayErrorCode.Fail;

            // Unlike the other chain methods, this one does not stop at a handling device; every
            // device runs the same mode.
            switch (mode)
            {
                case TransactionMode.Start:
                    // Before a new Start, any snapshot already taken is dropped. That recursive
                    // Stop also walks the rest of the chain, so later devices first get Stop and
                    // then Start.
                    if (iscachedReady)
                    {
                        // 初期化の処理を入れる
                        ChainSetTransaction(TransactionMode.Stop);
                    }

                    // キャッシュ作成
                    cachedAllDisplayItem = new DisplayItem();
                    // Fresh containers receive the snapshot and replace any earlier ones.
                    cachedCurDisplayItem = new DisplayItem();
                    // キャッシュが取得できるのは取得できたときだけ
                    if (DisplayErrorCode.Success == CallGetAllDisplayPaths(ref cachedAllDisplayItem) &&
                        DisplayErrorCode.Success == CallGetCurrentDisplay(ref cachedCurDisplayItem, ref cachedCurFlag))
                    {
                        // Both reads succeeded. They use this device's own hooks only, not the
                        // chain, so each device snapshots what its own driver reports. Because &&
                        // short-circuits, a failed path read skips the current-display read. On
                        // any failure the flag stays false, reads go back to the driver, and the
                        // containers stay allocated until Stop.
                        iscachedReady = true;
                        // Success is reported only when a usable snapshot exists.
                        rc = DisplayErrorCode.Success;
                    }
                    break;
                case TransactionMode.Stop:
                    // Stop releases both snapshots. The null checks let Stop run before any Start,
                    // which also happens on the first Start through the recursive call.
                    if (null != cachedAllDisplayItem)
                    {
                        // Empties the snapshot before disposing it.
                        cachedAllDisplayItem.Clear();
                        cachedAllDisplayItem.Dispose();
                        cachedAllDisplayItem = null;
                    }
                    if (null != cachedCurDisplayItem)
                    {
                        cachedCurDisplayItem.Clear();
                        // Same release for the current-display snapshot.
                        cachedCurDisplayItem.Dispose();
                        cachedCurDisplayItem = null;
                    }
                    // Clearing the ready flag sends the cache-aware readers back to the driver
                    // hooks.
                    iscachedReady = false;
                    // Resets the stored flag so that a later snapshot starts from None.
                    cachedCurFlag = DisplayProcFlag.None;
                    // Stop is always reported as Success at this level.
                    rc = DisplayErrorCode.Success;
                    break;
                // Any other mode changes nothing here and leaves rc as Fail.
                default:
                    break;
            }
            // Every device in the chain receives the same mode.
            DisplayDevice next = nextInstance;
            if (null != next)
            {
                // The next device's code overwrites this one's, so the caller sees only the last
                // device's result. For example, a failed Start on the head followed by a
                // successful Start on the tail returns Success.
                rc = next.ChainSetTransaction(mode);
            }
            return rc;
        }
        #endregion

        /// <summary>次のインスタンスをセットする</summary>
        private DisplayDevice SetNextInstance(DisplayDevice i)
        {
            // Links i after this device and returns this device, so calls can be written one after
            // another.
            nextInstance = i;
            return this;
        }

        #region 外部に対して公開しているメソッド

        /// <summary>
        /// 現在のディスプレイモードに設定する
        /// </summary>
        /// <param name="item">登録した設定項目</param>
        /// <returns>終了コード</returns>
        public virtual DisplayErrorCode SetCurrentDisplay(DisplayItem item)
        {
            // flag travels into the set hooks and starts at None. curFlag receives the flags of
            // the current-display read used for Swap12.
            DisplayProcFlag flag = DisplayProcFlag.None;
            DisplayProcFlag curFlag = new DisplayProcFlag();
            DisplayDevice next;

            // デフォルトはいったんこれ
            DisplayItem target = item;
            // コピー元(item)はconstで書き換え不能であり、書き換え対象もできてないので一時変数に書き込みさせる
            DisplayItem tmpitem = new DisplayItem();

            // The finally block disposes tmpitem on every return, including the early Success
            // return for stretch topologies.
            try
            {
                DisplayErrorCode rc;

                // StretchSupport関連
                if (Topology.Swap12 == item.TopologyId)
                {
                    // Swap対応させるには現在情報の取得が必要
                    // item変数への上書きは不可能のため
                    // 内部変数のtmpitemに書き込む
                    if (iscachedReady)
                    {
                        // For a Swap12 request, the live layout comes from the snapshot while a
                        // transaction is active.
                        tmpitem.CopyFrom(cachedCurDisplayItem);
                        curFlag = cachedCurFlag;
                        rc = DisplayErrorCode.Success;
                    }
                    else
                    {
                        // Without a snapshot, the live layout is read through this device's hook
                        // and, if it declines, through the rest of the chain.
                        rc = CallGetCurrentDisplay(ref tmpitem, ref curFlag);
                        if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
                        {
                            next = nextInstance;
                            if (null != next)
                            {
                                rc = next.ChainGetCurrentDisplay(ref tmpitem, ref curFlag);
                            }
                        }
                    }
                    // The request is replaced only when the live layout was read and is Extend. In
                    // every other case, including a Swap12 request over a Clone layout, the
                    // caller's item is applied as given.
                    if (rc == DisplayErrorCode.Success)
                    {
                        // 取得できたときのみtmpitemの中身を調整する
                        // 現在のトポロジーがExtendだったらプライマリとセカンダリの情報を入れ替える
                        if (Topology.Extend == tmpitem.TopologyId)
                        {
                            // Aligns the live Extend pair: it either keeps the order or swaps
                            // primary and secondary with their source IDs. The swapped layout then
                            // becomes the target that is set.
                            SwapDisplayPathInfo(ref tmpitem);
                            // target now refers to tmpitem, which the finally block disposes only
                            // after the set call has returned.
                            target = tmpitem;
                        }
                    }
                }

                // The topology of the item actually being applied decides the early exit, not the
                // topology of the request.
                switch (target.TopologyId)
                {
                    // Stretch topologies return Success without any driver call, so nothing on
                    // screen changes.
                    case Topology.Single_StretchDesktop:
                    case Topology.Clone_StretchPrimary:
                        // 仮想解像度使用ディスプレイからのストレッチはこの機能では不可能と明記する
                        // 特別な場合は外部でTopologyを加工すること
                        return DisplayErrorCode.Success;

                }
                // C.E.C
                CEC_Proc(target);
                // The target first goes to CEC_Proc, then to this device's set hook, then down the
                // chain while devices decline.
                rc = CallSetCurrentDisplay(target, ref flag);
                if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
                {
                    next = nextInstance;
                    if (null != next)
                    {
                        rc = next.ChainSetCurrentDisplay(target, ref flag);
                    }
                }

                // Returns the handling device's code, or the last device's pass-on code if no
                // device handled it.
                return rc;
            }
            finally
            {
                // Releases the scratch item whether or not it was used.
                tmpitem.Dispose();
            }
        }
        /// <summary>
        /// プライマリ解像度の変更要求
        /// </summary>
        /// <param name="item">変更の状況</param>
        /// <returns>終了コード</returns>
        public virtual DisplayErrorCode SetPrimaryResolution(DisplayItem item)
        {
            // Asks this device first and then the chain on decline; snapshots play no part.
            DisplayErrorCode rc = CallSetPrimaryResolution(item);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    rc = next.ChainSetPrimaryResolution(item);
                }
            }
            return rc;
        }

        /// <summary>
        /// 現在のディスプレイ情報を取得する
        /// </summary>
        /// <returns>取得できた場合はディスプレイ情報が返る</returns>
        public virtual DisplayItem GetCurrentDisplay()
        {
            // A new item is always returned, and the driver's error codes are dropped. If no
            // device handles the request, the caller gets whatever the hooks left in the item
            // rather than an error.
            DisplayItem rc = null;
            rc = new DisplayItem();
            DisplayDevice next;
            DisplayErrorCode err;
            DisplayProcFlag flag = DisplayProcFlag.None;
            // During a transaction, the answer is a copy of this device's snapshot.
            if (iscachedReady)
            {
                rc.CopyFrom(cachedCurDisplayItem);
            }
            else
            {
                // Without a snapshot, this device's hook runs, and the request moves down the
                // chain while devices decline.
                err = CallGetCurrentDisplay(ref rc, ref flag);
                if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
                {
                    next = nextInstance;
                    if (null != next)
                    {
                        // The chain's result code is not checked.
                        next.ChainGetCurrentDisplay(ref rc, ref flag);
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// すべてのディスプレイ情報を取得する
        /// </summary>
        /// <returns>取得できた場合は配列が返る</returns>
        public virtual DisplayItem GetAllDisplayPaths()
        {
            DisplayDevice next;
            DisplayErrorCode err;
            DisplayItem rc = null;
            // The list of paths is filled through ChainGetAllDisplayPaths, which uses snapshots
            // where they exist. It is then sorted and given current source IDs.
            rc = new DisplayItem();

            // 列挙取得
            ChainGetAllDisplayPaths(ref rc);
            // Sorts with the driver's indexing comparer, or with DisplayPathInfoComparer(false)
            // when no device supplies one.
            rc.Sort(GetComparerForIndexing());

            // flag only collects the current-display flags here and is not used after the read.
            DisplayProcFlag flag = DisplayProcFlag.None;

            DisplayItem tmpitem = null;
            tmpitem = new DisplayItem();
            try
            {
                // 現在の表示設定を上書き
                if (iscachedReady)
                {
                    // During a transaction, the live layout comes from the snapshot.
                    tmpitem.CopyFrom(cachedCurDisplayItem);
                    flag = cachedCurFlag;
                }
                else
                {
                    // Otherwise the live layout is read from the driver through the chain.
                    err = CallGetCurrentDisplay(ref tmpitem, ref flag);
                    if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
                    {
                        next = nextInstance;
                        if (null != next)
                        {
                            next.ChainGetCurrentDisplay(ref tmpitem, ref flag);
                        }
                    }
                }
                // Every listed path that appears in the live layout takes that layout's SourceID.
                // An entry is matched by AdapterDevicePath and TargetID together. Paths not in the
                // live layout keep the SourceID from enumeration.
                foreach (DisplayPathInfo path in tmpitem)
                {
                    for (int i = 0; i < rc.Count; i++)
                    {
                        DisplayPathInfo at = rc[i];
                        if (path.AdapterDevicePath == at.AdapterDevicePath &&
                            path.TargetID == at.TargetID)
                        {
                            // For example, if the live layout shows adapter A, target 5 on source
                            // 1, the listed entry for A and 5 gets SourceID 1.
                            at.SourceID = path.SourceID;
                            // Stores the changed entry back at its index with SetAt.
                            rc.SetAt(i, at);
                        }
                    }
                }
            }
            finally
            {
                // Releases the temporary live layout on every exit from the block.
                tmpitem.Dispose();
            }
            return rc;
        }

        /// <summary>
        /// 使用可能なすべてのディスプレイ名を取得する
        /// </summary>
        /// <returns>ディスプレイ名のリスト</returns>
        public virtual string[] GetAvailableDisplays(QueryMultiPath queryMultiPath)
        {
            // The driver's error code is dropped, and the answer is always an array.
            DisplayErrorCode err;
            List<string> list = null;
            list = new List<string>();

            // 列挙取得
            err = CallGetAvailableDisplays(queryMultiPath, ref list);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    next.ChainGetAvailableDisplays(queryMultiPath, ref list);
                }
            }
            // Returns an empty array when no device added any names.
            return list.ToArray();
        }

        /// <summary>
        /// ディスプレイのEDIDの内容を取得する
        /// </summary>
        /// <param name="path">ディスプレイを特定する情報</param>
        /// <returns>EDIDの内容</returns>
        public virtual byte[] GetEDID(DisplayPathInfo path)
        {
            // The error code is dropped; the caller sees only the bytes that were collected.
            DisplayErrorCode err;
            List<byte> list = null;
            list = new List<byte>();
            // Tries this device's hook first, then the chain on decline.
            err = CallGetEDID(path, ref list);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    next.ChainGetEDID(path, ref list);
                }
            }
            // Returns an empty array when no device supplied an EDID.
            return list.ToArray();
        }

        /// <summary>
        /// 推奨の画面モードを取得する
        /// </summary>
        /// <param name="path">ディスプレイを特定する情報</param>
        /// <returns>推奨の表示モード</returns>
        public virtual TargetModeInfo GetPreferredMode(DisplayPathInfo path)
        {
            // mode starts as a default TargetModeInfo and is returned even if every device
            // declines. RoundResolution treats a zero active width or height as "no preferred
            // mode" and substitutes 1024x768 at 60.
            DisplayErrorCode err;
            TargetModeInfo mode = new TargetModeInfo();
            err = CallGetPreferredMode(path, ref mode);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Asks the next device's hook when this one declines; the result code is not
                    // checked.
                    next.CallGetPreferredMode(path, ref mode);
                }
            }
            // Returns whatever the handling device wrote into mode.
            return mode;

        }

        /// <summary>
        /// ターゲットに対して、I2C通信で読み込みを実行する
        /// </summary>
        public virtual byte[] ReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length)
        {
            // The error code is dropped; the caller gets the bytes read, or an empty array.
            DisplayErrorCode err;
            List<byte> buffer = null;
            buffer = new List<byte>();
            err = CallReadI2C(path, address, subaddress, length, ref buffer);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The next device reads into the same buffer.
                    next.ChainReadI2C(path, address, subaddress, length, ref buffer);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// ターゲットに対して、I2C通信で書き込みを実行する
        /// </summary>
        public virtual DisplayErrorCode WriteI2C(DisplayPathInfo path, uint address, uint subaddress, byte[] buffer)
        {
            // Copies the caller's array into a list. A null array makes the List constructor throw
            // ArgumentNullException.
            List<byte> writebuffer = new List<byte>(buffer);
            // Goes straight into the chain, which starts with this device's own hook.
            return ChainWriteI2C(path, address, subaddress, writebuffer);
        }

        /// <summary>
        /// ターゲットに対して、AUX通信で読み込みを実行する
        /// </summary>
        public virtual byte[] ReadAUX(DisplayPathInfo path, uint address, int length, AUXOpType optype)
        {
            // As in ReadI2C, a failure shows up only as an empty or short array.
            DisplayErrorCode err;
            List<byte> buffer = null;
            buffer = new List<byte>();
            err = CallReadAUX(path, address, length, ref buffer, optype);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The next device reads into the same buffer with the same operation type.
                    next.ChainReadAUX(path, address, length, ref buffer, optype);
                }
            }
            return buffer.ToArray();
        }
        /// <summary>
        /// ターゲットに対して、AUX通信で書き込みを実行する
        /// </summary>
        public virtual DisplayErrorCode WriteAUX(DisplayPathInfo path, uint address, byte[] buffer, AUXOpType optype)
        {
            // Copies the caller's array into a list; a null array throws in the List constructor.
            List<byte> writebuffer = new List<byte>(buffer);
            // Goes straight into the chain, starting with this device.
            return ChainWriteAUX(path, address, writebuffer, optype);
        }

        /// <summary>
        /// ガンマRAMPをドライバに設定する
        /// </summary>
        public virtual DisplayErrorCode SetGammaRamp(DisplayPathInfo path)
        {
            // Tries this device's hook first, then the chain on decline, and returns the code of
            // the device that handled it.
            DisplayErrorCode rc = CallSetGammaRamp(path);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    rc = next.ChainSetGammaRamp(path);
                }
            }
            return rc;
        }

        /// <summary>
        /// ガンマRAMPをドライバから取得する
        /// </summary>
        public virtual DisplayErrorCode GetGammaRamp(ref DisplayPathInfo path)
        {
            // path is passed by ref throughout, so the ramp read by the handling device reaches
            // the caller.
            DisplayErrorCode rc = CallGetGammaRamp(ref path);
            if (DisplayErrorCode.NotSupport == rc || DisplayErrorCode.RequireNext == rc)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    rc = next.ChainGetGammaRamp(ref path);
                }
            }
            return rc;
        }

        /// <summary>
        /// 本クラスの有効性を問い合わせる
        /// </summary>
        /// <returns>有効な場合はTrue、それ以外はFalse</returns>
        public virtual bool IsSupported()
        {
            // Reports the flag that CreateInstance, CreateInstanceByRealGPU and GetRealGPUType
            // test to decide whether to keep an instance.
            return isSupported;
        }

        #endregion

        #region DisplayDeviceクラスのコンストラクタ

        /// <summary>
        /// ビデオ出力内容制御クラスの初期化
        /// </summary>
        public DisplayDevice()
        {
            // A new device starts unlinked and unsupported, with no snapshot.
            nextInstance = null;
            isSupported = false;
            cachedAllDisplayItem = null;
            cachedCurDisplayItem = null;
            // The ready flag starts false, so every read goes to the driver until
            // SetTransaction(Start) succeeds.
            iscachedReady = false;
            cachedCurFlag = DisplayProcFlag.None;
            // gpuType starts as Generic; GPUName reports this value unless it is reassigned.
            gpuType = GPUType.Generic;
            // The transaction mode starts as Stop, so RefreshTransaction does nothing until a
            // Start has been recorded.
            nowTransactionMode = TransactionMode.Stop;
            useGenerator = false;
            // useGPUType stays Unknown unless CreateInstance sets it on the head of a chain.
            useGPUType = GPUType.Unknown;
        }

        /// <summary>次のインスタンスを破棄する</summary>
        private void ReleaseNextInstance()
        {
            // Disposes the next device, whose own Dispose disposes its successor in turn, and then
            // unlinks it.
            DisplayDevice next = nextInstance;
            if (null != next)
            {
                next.Dispose();
                nextInstance = null;
            }
        }
        #endregion

        #region オブジェクトのファクトリメソッド

        /// <summary>
        /// ビデオ出力内容制御クラスのインスタンスを取得する
        /// </summary>
        public static DisplayDevice CreateInstance()
        {
            // rop tracks the head of the chain being built, and ret tracks its tail. The probing
            // order fixes the chain order, so earlier back ends get the first chance to answer
            // each request.
            DisplayDevice rop = null;
            DisplayDevice ret = null;

            // Collects GPUType flags for the back ends that are kept.
            GPUType none = GPUType.Unknown;
            rop = null;
            ret = null;
            // CCDの初期化
            DisplayDevice ccd = new DisplayDeviceCCD();
            // The CCD back end, when supported, becomes both head and tail.
            if (ccd.IsSupported())
            {
                rop = ccd;
                ret = ccd;
                // A supported CCD back end sets the value to Generic instead of combining it with
                // the earlier Unknown.
                none = GPUType.Generic;
            }
            else
            {
                // Unsupported probes are disposed at once and never linked.
                ccd.Dispose();
            }

            // Intelチップセットの初期化
            DisplayDevice intel = new DisplayDeviceIntel();
            if (intel.IsSupported())
            {
                // A supported back end is appended after the current tail.
                if (null != ret) { ret.nextInstance = intel; }
                ret = intel;
                // The first supported back end becomes the head.
                if (null == rop) { rop = intel; }
                // Adds the Intel flag to the collected set. For example, if CCD and Intel are both
                // supported, the result is Generic | Intel.
                none |= GPUType.Intel;
            }
            else
            {
                intel.Dispose();
            }

            // nVIDIAチップセットの初期化
            DisplayDevice nvidia;
            // On XP the legacy NVIDIA back end is probed instead. Either one adds the nVIDIA flag.
            if (WorkAroundFramework.GetNowOS() != OSType.XP)
            {
                nvidia = new DisplayDeviceNVIDIA();
            }
            else
            {
                nvidia = new DisplayDeviceNVIDIALegacy();
            }
            if (nvidia.IsSupported())
            {
                if (null != ret) { ret.nextInstance = nvidia; }
                ret = nvidia;
                if (null == rop) { rop = nvidia; }
                // Adds nVIDIA to the collected flags.
                none |= GPUType.nVIDIA;
            }
            else
            {
                nvidia.Dispose();
            }


            // AMDチップセットの初期化
            DisplayDevice amddev = new DisplayDeviceAMD();
            if (amddev.IsSupported())
            {
                if (null != ret) { ret.nextInstance = amddev; }
                ret = amddev;
                if (null == rop) { rop = amddev; }
                // Adds AMD to the collected flags.
                none |= GPUType.AMD;
            }
            else
            {
                amddev.Dispose();
            }

            // 汎用チップセットの初期化
            DisplayDevice vga = new DisplayDeviceLegacy();
            if (vga.IsSupported())
            {
                // The legacy back end is probed last, so it is appended after the tail and the
                // tail reference is not moved.
                if (null != ret) { ret.nextInstance = vga; }
                if (null == rop) { rop = vga; }
                // Adds Legacy to the collected flags.
                none |= GPUType.Legacy;
            }
            else
            {
                vga.Dispose();
            }

            // 設定
            if (null != rop)
            {
                // Only the head receives the combined GPU types; linked devices keep Unknown.
                rop.useGPUType = none;
            }

            // Returns the head of the chain, or null when no back end reported support.
            return rop;
        }

        /// <summary>
        /// 物理上インストールされたディスプレイ制御クラスのインスタンスを取得する
        /// </summary>
        public static DisplayDevice CreateInstanceByRealGPU()
        {
            // Tries Intel, NVIDIA, legacy NVIDIA and AMD in that order and returns only the first
            // one that is supported, with no chain. The CCD and legacy back ends are not tried.
            DisplayDevice ret = null;
            try
            {
                // Intelチップセットの初期化
                ret = new DisplayDeviceIntel();
                // Each unsupported probe is disposed before the next back end is tried.
                if (!ret.IsSupported())
                {
                    ret.Dispose();

                    // nVIDIAチップセットの初期化
                    ret = new DisplayDeviceNVIDIA();
                    if (!ret.IsSupported())
                    {
                        ret.Dispose();

                        ret = new DisplayDeviceNVIDIALegacy();
                        if (!ret.IsSupported())
                        {
                            ret.Dispose();

                            // AMDチップセットの初期化
                            ret = new DisplayDeviceAMD();
                            if (!ret.IsSupported())
                            {
                                ret.Dispose();
                                // null means that none of the four back ends is supported.
                                ret = null;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Managedでサポートしない場合はこちらにくる
                ret = null;
            }
            // Also null when a constructor or support check threw an exception.
            return ret;
        }

        /// <summary>
        /// EDIDから表示に推奨する解像度を取得する
        /// </summary>
        /// <param name="edid">EDIDの実体</param>
        /// <param name="tm">推奨される解像度</param>
        /// <returns>成功した場合はTrue、それ以外はFalse</returns>
        public static bool GetPreferedModeFromEDID(byte[] edid, ref TargetModeInfo tm)
        {
            // Needs at least one 128-byte EDID block; shorter or null input returns false and
            // leaves tm untouched. The first eight bytes must match the standard EDID header.
            if (null != edid && edid.Length >= 128)
            {
                // ヘッダチェック
                if (edid[0] == 0x00 && edid[1] == 0xFF && edid[2] == 0xFF && edid[3] == 0xFF && edid[4] == 0xFF && edid[5] == 0xFF && edid[6] == 0xFF && edid[7] == 0x00)
                {
                    // ドットレート
                    int dot = (int)((edid[55]) << 8 | edid[54]);
                    // 水平方向のアクティブビットと解像度
                    int hActive, hBlank;
                    // Reads the first detailed timing descriptor, which starts at byte 54. Bytes
                    // 54 and 55 hold the pixel clock, little-endian, in 10 kHz units. Byte 58
                    // holds the upper four bits of the horizontal active size (high nibble) and of
                    // the horizontal blanking (low nibble).
                    int tmp = edid[58];
                    // For example, byte 56 = 0x80 and byte 58 = 0x71 give 0x80 | 0x700 = 1920
                    // active pixels.
                    hActive = (int)((edid[56]) | ((tmp & 0xF0) << 4));
                    // With the same byte 58, byte 57 = 0x18 gives 0x18 | 0x100 = 280 blanking
                    // pixels, so a line is 2200 pixels in total.
                    hBlank = (int)((edid[57]) | ((tmp & 0x0F) << 8));
                    // Stays 0 if the line length is 0, which avoids dividing by zero.
                    float divM = 0;
                    if (hActive + hBlank > 0)
                    {
                        // Turns the clock into kHz and divides by the pixels per line to get the
                        // line rate in kHz. For example, a clock value of 14850 gives 148500 /
                        // 2200 = 67.5.
                        divM = (float)((float)dot * 10d / ((double)hBlank + (double)hActive));
                    }
                    // 垂直方向のアクティブビットと解像度
                    int vActive, vBlank;
                    // Byte 61 packs the upper four bits of the vertical active size (high nibble)
                    // and of the vertical blanking (low nibble).
                    tmp = edid[61];
                    // For example, byte 59 = 0x38 and byte 61 = 0x40 give 0x400 | 0x38 = 1080
                    // active lines.
                    vActive = (int)((edid[59]) | ((tmp & 0xF0) << 4));
                    // Byte 60 = 0x2D with a low nibble of 0 in byte 61 gives 45 blanking lines, so
                    // a frame is 1125 lines in total.
                    vBlank = (int)((edid[60]) | ((tmp & 0x0F) << 8));
                    // Stays 0 when the frame has no lines, which again avoids dividing by zero.
                    float hRatio = 0;
                    if (vBlank + vActive > 0)
                    {
                        // Line rate in Hz divided by lines per frame gives the vertical refresh:
                        // 67500 / 1125 = 60.
                        hRatio = (float)((divM * 1000d) / ((double)vBlank + (double)vActive));
                    }

                    // Mode作成
                    TargetModeInfo tmodeinfo = new TargetModeInfo(dot,
                        new Rational((uint)(divM * 1000d), 1000),
                        new Rational((uint)(hRatio * 1000d), 1000),
                        new Region2D((uint)hActive, (uint)vActive),
                        new Region2D((uint)(hBlank + hActive), (uint)(vBlank + vActive)),
                        0, ScanlineOrdering.Unknown);

                    // The timing holds the raw clock value, the line rate as Rational(67500,
                    // 1000), the refresh as Rational(60000, 1000), the 1920x1080 active size and
                    // the 2200x1125 total size. Converting to uint drops any fraction after
                    // scaling by 1000.
                    tm = tmodeinfo;

                    // tm is overwritten only on this success path.
                    return true;
                }
                // A header mismatch returns false and leaves tm unchanged.
                return false;
            }
            return false;
        }

        

        #endregion


        /// <summary>
        /// ドライバがサポートする最大の同時接続数を問い合わせる
        /// </summary>
        /// <returns>最大接続可能数</returns>
        public virtual int GetSupportedMultiMonitorsCount()
        {
            // If no device writes the count, the caller gets 2. The error codes are not checked.
            int count = 2; // 下限値は2を返す
            DisplayErrorCode err = CallGetSupportedMultiMonitorsCount(ref count);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // The next device may overwrite count; its result code is dropped.
                    next.ChainGetSupportedMultiMonitorsCount(ref count);
                }
            }
            return count;
        }

        /// <summary>
        /// ドライバがOpenDisplayからのAPI呼び出しを必要としていることを問い合わせる
        /// </summary>
        /// <returns>OpenDisplayから呼び出して良い場合にTrue、良くない場合にFalse</returns>
        public virtual bool IsNeedNativeAPI()
        {
            DisplayErrorCode err;
            DisplayDevice next;
            bool enabled = false;
            // enabled starts false, so a device that declines without writing leaves the answer
            // false.
            err = CallIsNeedNativeAPI(ref enabled);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                next = nextInstance;
                if (null != next)
                {
                    err = next.ChainIsNeedNativeAPI(ref enabled);
                }
            }
            // Any final code other than Success gives false, whatever value enabled holds.
            if (DisplayErrorCode.Success != err)
            {
                return false;
            }
            return enabled;
        }


        /// <summary>
        /// ドライバが独自に設定するインデックス比較のインタフェースを取得する
        /// </summary>
        /// <returns>IComparer　ドライバが想定していない場合は既定の比較</returns>
        public virtual IComparer<DisplayPathInfo> GetComparerForIndexing()
        {
            IComparer<DisplayPathInfo> comparer = null;
            DisplayDevice next;

            // comparer starts null and stays null unless a device supplies one.
            DisplayErrorCode err = CallGetComparerForIndexing(ref comparer);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                next = nextInstance;
                if (null != next)
                {
                    next.ChainGetComparerForIndexing(ref comparer);
                }
            }

            // With no driver comparer, a DisplayPathInfoComparer built with false is used, so the
            // caller never gets null.
            if (null == comparer)
            {
                comparer = new DisplayPathInfoComparer(false);
            }

            return comparer;
        }

        /// <summary>
        /// ドライバが独自に設定するクローン比較のインタフェースを取得する
        /// </summary>
        /// <returns>IComparer　ドライバが想定していない場合は既定の比較</returns>
        public virtual IComparer<DisplayPathInfo> GetComparerForClone()
        {
            IComparer<DisplayPathInfo> comparer = null;
            DisplayDevice next;

            // Tries this device first, then the chain on decline.
            DisplayErrorCode err = CallGetComparerForClone(ref comparer);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                next = nextInstance;
                if (null != next)
                {
                    next.ChainGetComparerForClone(ref comparer);
                }
            }

            // With no driver comparer, DisplayPathInfoComparerForClone(false) is used, so the
            // caller never gets null.
            if (null == comparer)
            {
                comparer = new DisplayPathInfoComparerForClone(false);
            }

            return comparer;
        }


        /// <summary>
        /// ターゲットの電源状況を取得する
        /// </summary>
        public virtual DisplayErrorCode GetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            // ここはネイティブAPIでも実装があるので、ディスパッチ対応した
            return ChainGetMonitorPowerState(path, ref capable, ref current);
        }
        /// <summary>
        /// ターゲットの電源状況を設定する
        /// </summary>
        public virtual DisplayErrorCode SetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            // Tries this device's hook first, then the chain on decline, and returns the handling
            // device's code.
            DisplayErrorCode err = CallSetMonitorPowerState(path, state);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    err = next.ChainSetMonitorPowerState(path, state);
                }
            }
            return err;
        }
        /// <summary>
        /// ドライバ独自の電源にたいする設定手段を取得する
        /// </summary>
        public virtual PowerControlFunction GetSupportedPowerControlFunction()
        {
            DisplayDevice next;
            // support starts as None, so the caller gets None if no device fills it in.
            PowerControlFunction support = PowerControlFunction.None;
            DisplayErrorCode err = CallGetSupportedPowerControlFunction(ref support);
            if (DisplayErrorCode.NotSupport == err || DisplayErrorCode.RequireNext == err)
            {
                next = nextInstance;
                if (null != next)
                {
                    // The next device's result code is not checked; only support is returned.
                    next.ChainGetSupportedPowerControlFunction(ref support);
                }
            }
            return support;
        }


        /// <summary>
        /// ディスプレイモードへの処理におけるトランザクションを制御する
        /// </summary>
        /// <param name="mode">制御モード</param>
        /// <returns>終了コード</returns>
        public virtual DisplayErrorCode SetTransaction(TransactionMode mode)
        {
            // The requested mode is recorded before the chain runs, even if the chain then fails.
            // RefreshTransaction reads this value to decide whether to take a new snapshot.
            nowTransactionMode = mode;
            // Every device in the chain applies the mode; the code returned is the last device's.
            return ChainSetTransaction(mode);
        }

        /// <summary>現在の出力デバイス名</summary>
        public string GPUName
        {
            // Returns the enum name of gpuType, which the constructor sets to Generic.
            get { return ((GPUType)gpuType).ToString(); }
        }

        #region Static系support関数郡
        /// <summary>
        /// 指定したディスプレイ情報群からトポロジーを判定する
        /// </summary>
        /// <param name="item">ディスプレイ情報群</param>
        /// <returns>判定結果</returns>
        public static Topology CalcTopology(DisplayItem item)
        {
            // An empty item counts as Single.
            if (item.Count < 1)
            {
                return Topology.Single;
            }
            else if (item.Count == 1)
            {
                DisplayPathInfo top = item[0];
                // A single path on an internal or LVDS connector is Single; any other connector
                // makes it Single_External.
                if (OutputTechnology.INTERNAL != top.OutputConnector &&
                    OutputTechnology.LVDS != top.OutputConnector)
                {
                    return Topology.Single_External;
                }
                else
                {
                    return Topology.Single;
                }
            }

            int i;
            // Two or more paths count as Clone unless some pair of neighbouring paths has
            // different source IDs.
            Topology newTop = Topology.Clone;
            i = 1;

            // Always true at this point, because counts below 2 returned above.
            if (1 < item.Count)
            {
                do
                {
                    DisplayPathInfo path = item[i];
                    DisplayPathInfo prevpath = item[i - 1];
                    // Only neighbouring entries are compared. For example, source IDs [0, 0, 1]
                    // become Extend at the third entry, [0, 0] stays Clone, and [0, 1, 0] is
                    // Extend.
                    if (path.SourceID != prevpath.SourceID)
                    {
                        newTop = Topology.Extend;
                        break;
                    }
                    i++;
                } while (i < item.Count);
            }

            return newTop;
        }

        /// <summary>
        /// ドライバのトランザクションをリフレッシュする
        /// </summary>
        public void RefreshTransaction()
        {
            // Takes a new snapshot only when the last recorded mode is Start. Stop then Start
            // drops and retakes the snapshots on every device in the chain.
            if (TransactionMode.Start == nowTransactionMode)
            {
                // Goes through SetTransaction, which records the mode each time, so the mode ends
                // as Start again.
                SetTransaction(TransactionMode.Stop);
                SetTransaction(TransactionMode.Start);
            }
        }

		/// <summary>
		/// Intel IGCC WorkAround用
		/// </summary>
		public bool UseGenerator
		{
			// Plain accessor for the useGenerator flag, which the constructor sets to false.
			get { return useGenerator; }
			set { useGenerator = value; }
		}

        /// <summary>
        /// 使用しているGPUのタイプを返す
        /// </summary>
        /// <returns>GPUタイプ</returns>
        public GPUType GetUsedGPUType()
        {
            // Returns the combined GPU types that CreateInstance stored on the head; any other
            // instance returns Unknown.
            return useGPUType;
        }

        /// <summary>
        /// 物理的に使用しているディスプレイデバイスを返す。
        /// </summary>
        /// <returns>物理的に使用しているディスプレイデバイス</returns>
        protected static GPUType GetRealGPUType()
        {
            // Probes Intel, NVIDIA, legacy NVIDIA and AMD in turn and combines the flags of all
            // that are supported. Unlike CreateInstanceByRealGPU, it does not stop at the first
            // match, and it counts legacy NVIDIA as its own flag.
            DisplayDevice ret = null;
            GPUType gpuType = GPUType.Unknown;

            try
            {
                // Intelチップセットの初期化
                ret = new DisplayDeviceIntel();
                if (ret.IsSupported())
                {
                    // Unknown is replaced by Intel; the later flags are added with OR.
                    gpuType = GPUType.Intel;
                }
                ret.Dispose();

                // nVIDIAチップセットの初期化
                ret = new DisplayDeviceNVIDIA();
                if (ret.IsSupported())
                {
                    // Adds nVIDIA if the current NVIDIA back end is supported.
                    gpuType = gpuType | GPUType.nVIDIA;
                }
                ret.Dispose();

                // nVIDIALEGACYチップセットの初期化
                ret = new DisplayDeviceNVIDIALegacy();
                if (ret.IsSupported())
                {
                    // Adds nVIDIALegacy as a separate flag from nVIDIA.
                    gpuType = gpuType | GPUType.nVIDIALegacy;
                }
                ret.Dispose();

                // AMDチップセットの初期化
                ret = new DisplayDeviceAMD();
                if (ret.IsSupported())
                {
                    // Adds AMD if that back end is supported.
                    gpuType = gpuType | GPUType.AMD;
                }
                ret.Dispose();

            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally block runs on the exception path too, disposing whichever probe is
                // current.
                if (null != ret)
                {
                    ret.Dispose();
                }
            }

            // If an exception stops the probing, the flags found before it are still returned.
            return gpuType;
        }

        #endregion

        /// <summary>
        /// 現在のディスプレイ情報を取得する
        /// </summary>
        /// <param name="item">受信用アドレス</param>
        /// <param name="flag">内部フラグ</param>
        /// <returns>取得できたか否か</returns>
        protected DisplayErrorCode GetCachedCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            // Serves this device's snapshot while a transaction is active. Otherwise it asks only
            // this device's hook, without walking the chain.
            if (iscachedReady)
            {
                item.CopyFrom(cachedCurDisplayItem);
                // The flags stored with the snapshot are returned together with it.
                flag = cachedCurFlag;
                return DisplayErrorCode.Success;
            }
            else
            {
                return CallGetCurrentDisplay(ref item, ref flag);
            }
        }

        /// <summary>
        /// 現在のすべてのディスプレイ情報を取得する
        /// </summary>
        /// <param name="item">受信用アドレス</param>
        /// <returns>取得できたか否か</returns>
        protected DisplayErrorCode GetCachedAllDisplayPaths(ref DisplayItem item)
        {
            // Same rule for the list of all paths: snapshot first, otherwise this device's hook
            // alone.
            if (iscachedReady)
            {
                item.CopyFrom(cachedAllDisplayItem);
                return DisplayErrorCode.Success;
            }
            else
            {
                return CallGetAllDisplayPaths(ref item);
            }
        }

        /// <summary>
        /// 指定されたディスプレイ情報から、ドライバの解像度の上限と重くなる要素を排除する
        /// </summary>
        /// <param name="item">ディスプレイ情報</param>
        /// <returns>解像度を調整した場合にTrue、それ以外はFalse</returns>
        protected bool RoundResolution(ref DisplayItem item)
        {
            
            // 1024x768 at 60 Hz stands in for any monitor whose preferred mode has zero width or
            // height. It is also the shared mode for clones whose modes cannot be matched.
            const uint minx = 1024; // ガイドライン上最低保証される幅
            const uint miny = 768;  // ガイドライン上最低保証される高さ
            const uint freq = 60;   // ガイドライン上最低保証されるリフレッシュレート

            DisplayItem info = item;
            // info and item refer to the same DisplayItem. rc becomes true once any path is
            // overwritten, and the function returns it.
            bool rc = false;

            // A. Flipしないモードのとき
            if (Topology.Clone != info.TopologyId)
            {
                // Flipのしない場合ならば、それぞれの画面ごとに解像度をチェックして調整
                uint basex = 0;
                // Non-clone topologies handle each path separately, using that path's preferred
                // mode from GetPreferredMode.
                for (int i = 0; i < item.Count; i++)
                {
                    DisplayPathInfo path = item[i];
                    TargetModeInfo tmode = GetPreferredMode(path);
                    // ガイドラインを満たさなければ暫定の解像度を適用
                    if (
                        0 == tmode.ActiveSize.X ||
                        0 == tmode.ActiveSize.Y)
                    {
                        // A preferred mode with zero width or height is replaced by 1024x768 at 60
                        // Hz.
                        tmode.ActiveSize = new Region2D(minx, miny);
                        tmode.vSyncFreq = new Rational(freq, 1);
                    }
                    // When the source resolution flag is set, a source size that fits inside the
                    // preferred active size is kept. A larger one is replaced by the preferred
                    // size and refresh; for example, a 2560x1440 source on a 1920x1080 monitor
                    // becomes 1920x1080.
                    DisplayPathInfo pathInfo = item[i];

                    // ソースリゾリューションが有効か否か
                    if (item.IsSourceResolution)
                    {
                        // 所定の解像度である場合
                        if (pathInfo.SourceMode.Width <= tmode.ActiveSize.X &&
                            pathInfo.SourceMode.Height <= tmode.ActiveSize.Y)
                        {
                        }
                        else
                        {
                            // 所定の解像度でない場合は推奨解像度を適用する
                            pathInfo.SourceMode.Width = tmode.ActiveSize.X;
                            pathInfo.SourceMode.Height = tmode.ActiveSize.Y;
                            pathInfo.RefreshRate = tmode.vSyncFreq;
                            rc = true;
                        }
                    }
                    else
                    {
                        // ソースリゾリューションを無視して
                        // ターゲットリゾリューションを適用する。
                        pathInfo.SourceMode.Width = tmode.ActiveSize.X;
                        // Without the source resolution flag, every path takes its preferred size
                        // at 32 bpp with the preferred refresh.
                        pathInfo.SourceMode.Height = tmode.ActiveSize.Y;
                        pathInfo.SourceMode.PixelFormat = ColorFormat._32bpp;
                        pathInfo.RefreshRate = tmode.vSyncFreq;
                        rc = true;
                    }
                    // ディスプレイ最左上X座標の調整
                    if (rc)
                    {
                        // rc is shared across iterations, so once any path has changed, this path
                        // and every later one are moved to (basex, 0).
                        pathInfo.SourceMode.Position = new PointL((int)(basex), 0);
                    }

                    // basex grows only for Extend, which places adjusted paths side by side. For
                    // example, widths 1920 and 1280 start at X 0 and X 1920. Other non-clone
                    // topologies put adjusted paths at X 0.
                    if (info.TopologyId == Topology.Extend)
                    {
                        // X座標を定める
                        basex += pathInfo.SourceMode.Width;
                    }
                    // Stores the possibly changed entry back with SetAt.
                    item.SetAt(i, pathInfo);
                }

                // 解像度を保証して終了
                if (rc)
                {
                    // After any change, the item is marked as carrying source resolutions.
                    item.IsSourceResolution = true;
                }
            }
            else // クローンである場合
            {
                if (item.Count < 2)
                {
                    // A clone with fewer than two paths is returned unchanged, with false.
                    return false;
                }

                // 推奨解像度を見つける
                bool validcount = false;
                uint tmpx, tmpy;
                tmpx = tmpy = 0;
                Rational tmpFreq = new Rational(0, 1);

                // 最大 or 最小の接続数で処理分岐
                if (item.IsSourceResolution)
                {
                    // The first path's current source size and refresh are the starting values.
                    // The loop lowers them to the smallest preferred size and refresh among the
                    // other paths; the first path's own preferred mode is not asked.
                    DisplayPathInfo pathInfo = item[0];
                    uint maxx = pathInfo.SourceMode.Width;
                    uint maxy = pathInfo.SourceMode.Height;
                    Rational maxFreq = pathInfo.RefreshRate;

                    for (int i = 1; i < item.Count; i++)
                    {
                        DisplayPathInfo path = item[i];
                        TargetModeInfo tmode = GetPreferredMode(path);
                        // ガイドラインを満たしてなかったら暫定の解像度を適用
                        if (
                            0 == tmode.ActiveSize.X ||
                            0 == tmode.ActiveSize.Y)
                        {
                            tmode.ActiveSize = new Region2D(minx, miny);
                            tmode.vSyncFreq = new Rational(freq, 1);
                        }
                        if (tmode.ActiveSize.X < maxx)
                        {
                            maxx = tmode.ActiveSize.X;
                        }
                        if (tmode.ActiveSize.Y < maxy)
                        {
                            maxy = tmode.ActiveSize.Y;
                        }
                        // Refresh rates are compared by their rounded values.
                        if (tmode.vSyncFreq.RefreshRateRounded < maxFreq.RefreshRateRounded)
                        {
                            maxFreq = tmode.vSyncFreq;
                        }
                    }
                    // 所定の解像度でない場合は既定の解像度を適用する
                    if (maxx < pathInfo.SourceMode.Width || maxy < pathInfo.SourceMode.Height || maxFreq.RefreshRateRounded < pathInfo.RefreshRate.RefreshRateRounded)
                    {
                        // If any other monitor prefers less than the first path's current setting,
                        // every path is forced to 1024x768 at 60 Hz, not to the computed minimum.
                        // For example, a first path at 1920x1080 with a second that prefers
                        // 1680x1050 ends at 1024x768. validcount stays false in this branch, so
                        // when nothing is smaller the item is left unchanged.
                        rc = true;
                    }
                }
                else
                {
                    // Without source resolutions, every path's preferred mode must match the first
                    // one in size and rounded refresh.
                    for (int i = 0; i < item.Count; i++)
                    {
                        DisplayPathInfo path = item[i];
                        TargetModeInfo tmode = GetPreferredMode(path);
                        // ガイドラインを満たしてなかったら暫定の解像度を適用
                        if (
                            0 == tmode.ActiveSize.X ||
                            0 == tmode.ActiveSize.Y)
                        {
                            tmode.ActiveSize = new Region2D(minx, miny);
                            tmode.vSyncFreq = new Rational(freq, 1);
                        }

                        // The substitute mode guarantees a nonzero size, so this capture happens
                        // only on the first path.
                        if (0 == tmpx && 0 == tmpy)
                        {
                            // 得るべき現在の解像度設定はここで取っておく
                            tmpx = tmode.ActiveSize.X;
                            tmpy = tmode.ActiveSize.Y;
                            tmpFreq = tmode.vSyncFreq;
                            validcount = true;  // 接続画面数1以上
                        }
                        else
                        {

                            // For example, 1920x1080 at 60 on both paths matches, but 1920x1080
                            // against 1280x1024 forces the default mode.
                            if (tmpx != tmode.ActiveSize.X ||
                                tmpy != tmode.ActiveSize.Y ||
                                tmpFreq.RefreshRateRounded != tmode.vSyncFreq.RefreshRateRounded)
                            {
                                // 一致しなかったら既定の解像度にする
                                rc = true;
                                // One mismatch is enough, so the remaining paths are not checked.
                                break;
                            }
                        }

                    }
                } // ソースリゾリューション分岐

                if (rc)
                {
                    for (int i = 0; i < item.Count; i++)
                    {
                        DisplayPathInfo pathInfo = item[i];
                        // Every path is forced to 1024x768, 32 bpp, 60 Hz.
                        pathInfo.SourceMode.Width = 1024;
                        pathInfo.SourceMode.Height = 768;
                        pathInfo.SourceMode.PixelFormat = ColorFormat._32bpp;
                        pathInfo.RefreshRate = new Rational(60, 1);
                        item.SetAt(i, pathInfo);
                    }
                    // 解像度を保証して終了
                    item.IsSourceResolution = true;
                }
                else if (validcount)
                {
                    // 推奨解像度が一致しているのでその解像度にあわせる
                    for (int i = 0; i < item.Count; i++)
                    {
                        DisplayPathInfo pathInfo = item[i];
                        // All preferred modes agree, so every path takes that shared mode at 32
                        // bpp. rc stays false, so the function returns false even though the paths
                        // were rewritten.
                        pathInfo.SourceMode.Width = tmpx;
                        pathInfo.SourceMode.Height = tmpy;
                        pathInfo.SourceMode.PixelFormat = ColorFormat._32bpp;
                        pathInfo.RefreshRate = tmpFreq;
                        item.SetAt(i, pathInfo);
                    }
                    // 解像度を保証して終了
                    item.IsSourceResolution = true;
                }

            }
            // true means the non-clone adjustment ran or the clone default mode was applied.
            return rc;
        }
        #region 破棄
        /// <summary>破棄処理</summary>
        /// <param name="disposing">明示的に破棄する場合はTrue</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // An explicit Dispose also disposes the rest of the chain, so disposing the head
            // releases every linked device. With disposing false, the chain is left alone.
            if (disposing)
            {
                DisplayDevice next = nextInstance;
                if (null != next)
                {
                    // Each next device disposes its own successor in turn.
                    next.Dispose();
                    nextInstance = null;
                }
            }
        }

        /// <summary>破棄処理</summary>
        public void Dispose()
        {
            // Runs the disposing path, then stops finalization for this instance.
            Dispose(true);

            // Finalize()を実行しないよう設定
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
