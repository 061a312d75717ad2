using System;
using Microsoft.Win32;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 注册表项
    /// </summary>
    public interface IRegistryKeyAccessor
    {
        /// <summary>
        /// 打开访问器对应的键
        /// </summary>
        /// <param name="writable">若需要写入，则为True</param>
        /// <returns>访问器对应的键</returns>
        RegistryKey OpenRegistryKey(bool writable);

        IRegistryKeyAccessor SubKeyAccessor(String path);
        
    }
}
