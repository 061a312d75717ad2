/*
 * Gives static shortcuts over DisplayDevice: one finds the first display path whose output
 * connector is INTERNAL and returns its preferred mode, and the other returns the current display
 * set. Each call creates its own DisplayDevice instance and handles a null instance by reporting
 * failure or returning an empty DisplayItem instead of throwing.
 */
using System.Collections.Generic;
using Solvimex.Display.Control;
using Solvimex.Display.Type;

namespace Solvimex.Display.Tools
{
    /// <summary>
    /// ディスプレイ制御用ツール(Cプラやnofn32から利用するとき)
    /// </summary>
    public class DisplayTools
    {
        /// <summary>
        /// Internalパネルの最良モードを取得(Native解像度を返します)
        /// </summary>
        /// <param name="mode">TargetModeInfo, Interalパネルの情報が入る</param>
        /// <returns>
        /// True; 成功, Internalパネルのモード情報を取得できた
        /// False; 失敗
        /// </returns>
        public static bool GetInternalPanelMode(ref TargetModeInfo mode)
        {
            // インスタンスの生成
            DisplayDevice device = DisplayDevice.CreateInstance();
            // When no device instance is available, mode is left untouched and false is returned.
            if (device == null)
            {
                return false;
            }

            // Internalパネルの情報を取得する
            using (IEnumerator<DisplayPathInfo> etr = device.GetAllDisplayPaths().GetEnumerator())
            {
                while (etr.MoveNext())
                {
                    DisplayPathInfo dpi = etr.Current;

                    // Only the first INTERNAL path is used: the search stops there, and the using
                    // block disposes the enumerator on return.
                    if (dpi.GetOutputConnector() == OutputTechnology.INTERNAL)
                    {
                        // Internalパネルの最良モードを取得する (Native解像度を返します)
                        mode = device.GetPreferredMode(dpi) ;
                                                
                        return true ;
                    }
                }
            }
            // Reached when no path reports INTERNAL; mode keeps whatever value the caller passed
            // in.
            return false ;
        }

        /// <summary>
        /// 現在接続されているディスプレイ情報を取得する
        /// </summary>
        /// <returns>DisplayItem</returns>
        public static DisplayItem GetCurrentDisplays()
        {
            DisplayDevice device = DisplayDevice.CreateInstance();
            if (device != null)
            {
                return device.GetCurrentDisplay();
            }
            // A new empty DisplayItem is returned rather than null, so callers need no null check.
            return new DisplayItem();
        }
    }
}
