/*
 * Contract for a detached registry value that exposes its data and kind and can write itself into
 * a key value.
 */
using System;
using Microsoft.Win32;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 注册表值
    /// </summary>
    public interface IRegistryValue
    {
        RegistryValueKind GetValueKind();
        void SetTo(IRegistryKeyValue keyValue);
        Object GetValue();
    }
}
