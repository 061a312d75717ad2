/*
 * Builds a DisplayManager by creating the display device, four registry storages each rooted at
 * its own key, the order list and the common conversion. It decides multi-monitor support from the
 * device count. On the first run it generates default mappings and marks the storage as generated;
 * later runs read the saved order keys instead. dco disposes the conversion map, the common
 * conversion and the display device, setting each to null, so a repeated call does nothing.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Control;
using Solvimex.Display.Storage.RegistryKeyDB;

namespace Solvimex.Display
{
    // DisplayManager のコンストラクタと終了処理 (dco)
    public partial class DisplayManager
    {
        public DisplayManager()
        {
            displayDevice = DisplayDevice.CreateInstance();

            storage = new StorageRegistryKey();
            storage.SetRoot(Signature.DisplayConfigRootKey);
            storagecache = new StorageRegistryKey();
            storagecache.SetRoot(Signature.DisplayConfigCacheRootKey);
            storageauto = new StorageRegistryKey();
            storageauto.SetRoot(Signature.DisplayConfigAutoSaveRootKey);
            storagezoom = new StorageRegistryKey();
            storagezoom.SetRoot(Signature.DisplayConfigZoomRootKey);

            OrderKeys = new List<string>();
            commonConConversion = new ItemConversion();

            // マルチモニタ (拡張デスクトップ) ができるかどうか
            IsSupportMM = (displayDevice != null && displayDevice.GetSupportedMultiMonitorsCount() > 1);

            // 初回は既定の項目を生成し、以降は保存済みの並び順を読む
            bool generated = false;
            // generated starts false, so if IsGenerated does not set it, the defaults are
            // generated.
            storage.IsGenerated(ref generated);
            if (generated)
            {
                storage.ReadKeys(Signature.DisplayConfigOrderValue, ref OrderKeys);
            }
            else
            {
                MakeGeneralMapping();
                storage.SetGenerated(true);
            }
        }

        private void dco()
        {
            if (conversionMap != null)
            {
                ((IDisposable)conversionMap).Dispose();
                conversionMap = null;
            }
            if (commonConConversion != null)
            {
                commonConConversion.Dispose();
                commonConConversion = null;
            }
            if (displayDevice != null)
            {
                displayDevice.Dispose();
                displayDevice = null;
            }
        }
    }
}
