using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RPlusPlugin.Settings;
using RPlusPluginCommon.Enums;
using RPlusPluginCommon.Implements;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.RPlusUI
{
    /// <summary>
    /// Resolution+ の状態の保存先 (Configuration.xml で指定する)。
    /// 状態は HKEY_CURRENT_USER\KeyPath の ValueName に、Modes でその状態名 (None / RPlusOnly / RPlusDemo) に
    /// 対応付けた値として保存する。Modes に無い状態は選択できない。デモモードだけの状態は None と同じ
    /// (Configration.StatusToString と同じ扱い)。
    /// </summary>
    public class RPlusPluginSetting : IResolutionProfile
    {
        public RPlusPluginSetting()
        {
            Modes = new EntryGroup();
        }

        /// <summary>
        /// 状態を保存するレジストリキー (HKEY_CURRENT_USER 以下)
        /// </summary>
        public string KeyPath { get; set; }

        /// <summary>
        /// 状態を保存する値の名前
        /// </summary>
        public string ValueName { get; set; }

        /// <summary>
        /// 状態名と、その状態で保存する値
        /// </summary>
        public EntryGroup Modes { get; set; }

        /// <summary>
        /// サンプル画像 (状態名.png) のフォルダー
        /// </summary>
        public string SampleImageFolder { get; set; }

        /// <summary>
        /// Resolution+ / デモモードの設定可否が変わった時
        /// </summary>
        public event Action ResolutionDemoEnalbedChanged;

        event Action IResolutionProfile.ProfileChanged
        {
            add { ResolutionDemoEnalbedChanged += value; }
            remove { ResolutionDemoEnalbedChanged -= value; }
        }

        public bool ResolutionEnable
        {
            get { return QueryResolutionEnable(); }
        }

        public bool DemoEnable
        {
            get { return QueryDemoEnable(); }
        }

        public bool QueryResolutionEnable()
        {
            return FindMode(ResolutionStatus.RPlusOnly) != null;
        }

        public bool QueryDemoEnable()
        {
            return FindMode(ResolutionStatus.RPlusDemo) != null;
        }

        public IRegistryValue ConvertMode(ResolutionStatus status)
        {
            RegistryKeyValueEntry entry = FindMode(status);
            if (entry == null)
            {
                throw new ArgumentException(string.Format("No value is set for {0}.", status));
            }
            return entry.Value;
        }

        public ResolutionStatus GetResolutionStatus()
        {
            object value = null;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                if (key != null)
                {
                    value = key.GetValue(ValueName);
                }
            }
            RegistryKeyValueEntry entry = Modes.FirstOrDefault(u => Equals(u.Value.GetValue(), value));
            return entry == null ? ResolutionStatus.None : ParseMode(entry);
        }

        public void SetResolutionStatus(ResolutionStatus status)
        {
            Registry.CurrentUser.CreateSubKey(KeyPath).Dispose();
            IRegistryKeyAccessor accessor = new DefaultRegistryKeyAccessor(RegistryRootKey.CurrentUser, KeyPath);
            ConvertMode(status).SetTo(new DefaultRegistryKeyValue(accessor, ValueName));
        }

        public Uri GetSampleImage(ResolutionStatus status)
        {
            return new Uri(Path.Combine(SampleImageFolder, FindMode(status).Key + ".png"));
        }

        private RegistryKeyValueEntry FindMode(ResolutionStatus status)
        {
            if ((status & ResolutionStatus.RESOLUTION_ON) == 0)
            {
                status = ResolutionStatus.None;
            }
            return Modes.FirstOrDefault(u => ParseMode(u) == status);
        }

        private static ResolutionStatus ParseMode(RegistryKeyValueEntry entry)
        {
            return (ResolutionStatus)Enum.Parse(typeof(ResolutionStatus), entry.Key);
        }
    }
}
