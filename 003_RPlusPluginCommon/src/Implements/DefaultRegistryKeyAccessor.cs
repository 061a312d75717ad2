/*
 * Finds a registry key as a root hive plus a relative path, and opens it only when asked. The root
 * is kept as a delegate chosen by the RegistryRootKey value. SubKeyAccessor makes new accessors
 * that share that root and add to the path, so no key handle is kept between calls.
 */
using System;
using RPlusPluginCommon.Interfaces;
using Microsoft.Win32;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 缺省的注册表键访问器
    /// </summary>
    public class DefaultRegistryKeyAccessor :  IRegistryKeyAccessor
    {
        /// <summary>
        /// 根键映射
        /// </summary>
        private readonly static Func<RegistryKey>[] _RootKeyMap = new Func<RegistryKey>[]
        {
            () => Registry.ClassesRoot,
            () => Registry.CurrentConfig,
            () => Registry.CurrentUser,
            () => Registry.LocalMachine,
            () => Registry.PerformanceData,
            () => Registry.Users
        };

        /// <summary>
        /// 根键
        /// </summary>
        private Func<RegistryKey> _RootKey;
        /// <summary>
        /// 路径
        /// </summary>
        private String _Path;

        public DefaultRegistryKeyAccessor(RegistryRootKey rootKey, String path)
        {
            // The array index depends on RegistryRootKey listing its members in the same order as
            // the delegates. For example, LocalMachine is 3 and maps to Registry.LocalMachine. A
            // value outside 0 to 5 throws IndexOutOfRangeException.
            _RootKey = _RootKeyMap[(int)rootKey];
            _Path = path;
        }

        private DefaultRegistryKeyAccessor(Func<RegistryKey> keyReteive, String path)
        {
            _RootKey = keyReteive;
            _Path = path;
        }

        #region IRegistryKeyAccessor 成员

        public RegistryKey OpenRegistryKey(bool writable)
        {
            // The subkey that is returned is a separate handle, and the caller must dispose it.
            // OpenSubKey returns null when the path does not exist.
            using (RegistryKey root = _RootKey())
            {
                return root.OpenSubKey(_Path, writable);
            }
        }

        public IRegistryKeyAccessor SubKeyAccessor(String path)
        {
            // Path.Combine joins the parts with a backslash, which is the registry's separator.
            // For example, "Software\A" plus "B" gives "Software\A\B".
            String subpath = System.IO.Path.Combine(_Path, path);
            return new DefaultRegistryKeyAccessor(_RootKey, subpath);
        }

        #endregion
    }

    /// <summary>
    /// The order must match _RootKeyMap, because the constructor indexes that map by the numeric
    /// value.
    /// </summary>
    public enum RegistryRootKey
    {
        ClassesRoot, CurrentConfig, CurrentUser, LocalMachine, PerformanceData, Users
    }
}
