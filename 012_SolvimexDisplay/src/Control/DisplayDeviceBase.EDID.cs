/*
 * Two static-free helpers for one display device. ParseEDID checks an EDID base block and copies
 * its manufacturer ID, product code and monitor-name descriptor into a TargetDeviceName. CEC_Proc
 * walks the paths of an item and, for each external path whose DisplayPort link reports CEC
 * tunneling, writes DPCD registers over AUX to send a CEC message to the TV. The two methods share
 * no state.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Solvimex.Display.Control
{
    internal abstract partial class DisplayDeviceBase
    {
        /// <summary>
        /// EDID (128 バイト以上) からメーカー ID、製品コード、モニタ名 (記述子 0xFC) を取り出す
        /// </summary>
        public static bool ParseEDID(byte[] edid, ref Solvimex.Display.DataType.TargetDeviceName tdn)
        {
            // "00-FF-FF-FF-FF-FF-FF-00"
            byte[] header = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
            // An EDID base block is 128 bytes, so shorter or null input returns false and leaves
            // tdn untouched, as does a header mismatch below.
            if (edid == null || edid.Length < 128)
            {
                return false;
            }
            for (int i = 0; i < header.Length; i++)
            {
                if (edid[i] != header[i])
                {
                    return false;
                }
            }
            // A null tdn is replaced through the ref parameter, so callers may pass null and read
            // the result back, while an existing instance keeps its other fields.
            if (tdn == null)
            {
                tdn = new Solvimex.Display.DataType.TargetDeviceName();
            }
            // バイト 8-9: メーカー ID、10-11: 製品コード (どちらも OS と同じくリトルエンディアンで読む)
            tdn.EdidManufactureId = (uint)(edid[8] | (edid[9] << 8));
            // For example, bytes 8-9 of 0x10, 0xAC give the ID 0xAC10.
            tdn.EdidProductCodeId = (uint)(edid[10] | (edid[11] << 8));

            // 記述子 (54, 72, 90, 108 から 18 バイトずつ) のうちモニタ名 (タグ 0xFC)
            for (int d = 54; d <= 108; d += 18)
            {
                // A descriptor starting with two zero bytes is a display descriptor, and byte 3 is
                // its tag. The loop ends at d = 108, so d + 17 stays inside the 128 bytes.
                if (edid[d] == 0 && edid[d + 1] == 0 && edid[d + 3] == 0xFC)
                {
                    StringBuilder name = new StringBuilder();
                    // The name fills at most the 13 bytes d+5 .. d+17 and ends at a 0x0A line
                    // feed. Space padding is trimmed afterwards.
                    for (int i = d + 5; i < d + 18 && edid[i] != 0x0A; i++)
                    {
                        name.Append((char)edid[i]);
                    }
                    tdn.MonitorFriendlyDeviceName = name.ToString().TrimEnd(' ');
                    // Only the first name descriptor is used. If there is none, the name keeps its
                    // old value and the method still returns true.
                    break;
                }
            }
            return true;
        }

        // DisplayPort の CEC トンネリング (DPCD 0x3000-) のレジスタ
        private const uint DPCD_CEC_TUNNELING_CAPABILITY = 0x3000;
        private const uint DPCD_CEC_TUNNELING_CONTROL = 0x3001;
        private const uint DPCD_CEC_TX_MESSAGE_INFO = 0x3003;
        private const uint DPCD_CEC_LOGICAL_ADDRESS_MASK = 0x300E;
        private const uint DPCD_CEC_TX_MESSAGE_BUFFER = 0x3020;

        /// <summary>
        /// C.E.C: 表示先になる外部モニタ (TV) に HDMI-CEC の Image View On を送り、電源を入れて入力を切り替えさせる。
        /// CEC トンネリングに対応した DP-HDMI 接続でのみ行い、AUX を扱えないデバイスでは何もしない。
        /// </summary>
        private void CEC_Proc(Solvimex.Display.DataType.DisplayItem item)
        {
            foreach (Solvimex.Display.DataType.DisplayPathInfo path in item)
            {
                if (path.SourceID == UInt32.MaxValue || path.GetOutputConnector() == OutputTechnology.INTERNAL)
                {
                    continue;
                }
                List<byte> cap = new List<byte>();
                // A failed read, an empty reply or a clear bit 0 in the capability byte skips the
                // path.
                if (ChainReadAUX(path, DPCD_CEC_TUNNELING_CAPABILITY, 1, ref cap, AUXOpType.Native) != DisplayErrorCode.Success
                    || cap.Count < 1 || (cap[0] & 0x01) == 0)
                {
                    continue;
                }
                // トンネリングを有効にし、論理アドレス 4 (再生機器 1) を名乗る
                ChainWriteAUX(path, DPCD_CEC_TUNNELING_CONTROL, new List<byte> { 0x01 }, AUXOpType.Native);
                ChainWriteAUX(path, DPCD_CEC_LOGICAL_ADDRESS_MASK, new List<byte> { 0x10, 0x00 }, AUXOpType.Native);
                // 4 -> 0 (TV): <Image View On> (0x04)。INFO は 長さ-1 と送信ビット (0x80)
                ChainWriteAUX(path, DPCD_CEC_TX_MESSAGE_BUFFER, new List<byte> { 0x40, 0x04 }, AUXOpType.Native);
                // INFO is written after the buffer, so the send bit (0x80 | 1 = 0x81) is set only
                // once both message bytes are in place.
                ChainWriteAUX(path, DPCD_CEC_TX_MESSAGE_INFO, new List<byte> { 0x80 | (2 - 1) }, AUXOpType.Native);
            }
        }
    }
}
