/*
 * Contract for one named value in a registry key. It writes data with an explicit kind, and reads
 * either its kind or a detached snapshot.
 */
using System;
using Microsoft.Win32;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 注册表键值
    /// </summary>
    public interface IRegistryKeyValue
    {
        void SetValue(Object value, RegistryValueKind valueKind);
        RegistryValueKind GetValueKind();
        IRegistryValue GetValue();
    }
}
