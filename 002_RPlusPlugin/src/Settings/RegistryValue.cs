using System;
using System.Globalization;
using Microsoft.Win32;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.Settings
{
    /// <summary>
    /// 設定ファイル (XAML) で指定するレジストリ値
    /// </summary>
    public class RegistryValue : IRegistryValue
    {
        /// <summary>
        /// 値の種類 (DWord は数値として書き込む)
        /// </summary>
        public RegistryValueKind Kind { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        public String Data { get; set; }

        public RegistryValueKind GetValueKind()
        {
            return Kind;
        }

        public void SetTo(IRegistryKeyValue keyValue)
        {
            keyValue.SetValue(GetValue(), Kind);
        }

        public Object GetValue()
        {
            return Kind == RegistryValueKind.DWord ? (Object)Int32.Parse(Data, CultureInfo.InvariantCulture) : Data;
        }
    }
}
