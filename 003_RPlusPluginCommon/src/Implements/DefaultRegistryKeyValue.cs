/*
 * Ties one named value to a key accessor, and reads or writes that value. Each call opens the key
 * again and disposes it afterwards. GetValue copies both the data and its kind into a
 * DefaultRegistryValue, which stays usable after the key handle is closed.
 */
using System;
using RPlusPluginCommon.Interfaces;
using Microsoft.Win32;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 通用的注册表键值实现
    /// </summary>
    public class DefaultRegistryKeyValue : IRegistryKeyValue
    {
        private IRegistryKeyAccessor _KeyAccessor;
        private String _ValueName;

        public DefaultRegistryKeyValue(IRegistryKeyAccessor keyAccessor, String valueName)
        {
            _KeyAccessor = keyAccessor;
            _ValueName = valueName;
        }

        #region IRegistryKeyValue 成员

        public void SetValue(object value, RegistryValueKind valueKind)
        {
            // The key is opened for writing. It must already exist, because OpenSubKey does not
            // create it.
            using (RegistryKey key = _KeyAccessor.OpenRegistryKey(true))
            {
                key.SetValue(_ValueName, value, valueKind);
            }
        }

        public Microsoft.Win32.RegistryValueKind GetValueKind()
        {
            using (RegistryKey key = _KeyAccessor.OpenRegistryKey(false))
            {
                return key.GetValueKind(_ValueName);
            }
        }

        public IRegistryValue GetValue()
        {
            using (RegistryKey key = _KeyAccessor.OpenRegistryKey(false))
            {
                // The kind is read next to the data so that the snapshot can later be written back
                // unchanged through SetTo.
                RegistryValueKind valueKind = key.GetValueKind(_ValueName);
                return new DefaultRegistryValue(key.GetValue(_ValueName), valueKind);
            }
        }

        #endregion
    }
}
