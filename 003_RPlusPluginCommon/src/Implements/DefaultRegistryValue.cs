/*
 * Holds the data and kind of a registry value apart from any key. It can be kept and later written
 * to another key value through SetTo.
 */
using System;
using RPlusPluginCommon.Interfaces;
using Microsoft.Win32;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 默认的注册表值
    /// </summary>
    public class DefaultRegistryValue : IRegistryValue
    {
        private RegistryValueKind _ValueKind;
        private Object _Value;

        public DefaultRegistryValue(Object value, RegistryValueKind valueKind)
        {
            _ValueKind = valueKind;
            _Value = value;
        }

        #region IRegistryValue 成员

        public Microsoft.Win32.RegistryValueKind GetValueKind()
        {
            return _ValueKind;
        }

        public void SetTo(IRegistryKeyValue keyValue)
        {
            // Writes the stored data with the stored kind. For example, a DWord snapshot is
            // written back as DWord, and the kind is not guessed from the object's type.
            keyValue.SetValue(_Value, _ValueKind);
        }

        public object GetValue()
        {
            return _Value;
        }

        #endregion
    }
}
