/*
 * Writes a DWord under HKCU through the plug-in's accessor chain (root key, base path, subkey,
 * value name) and checks that both the value and its kind read back unchanged.
 */
using System;
using Microsoft.Win32;
using RPlusPluginCommon.Implements;
using RPlusPluginCommon.Interfaces;
using Xunit;

namespace Solvimex.Tests
{
    public class RPlusPluginCommonTests
    {
        [Fact]
        public void RegistryValue_WrittenUnderCurrentUser_ReadsBack()
        {
            // Creates the subkey up front and disposes the handle at once, since only its
            // existence matters here.
            using (Registry.CurrentUser.CreateSubKey(@"Software\SOLVIMEX\RPlusTest")) { }
            IRegistryKeyAccessor accessor = new DefaultRegistryKeyAccessor(RegistryRootKey.CurrentUser, @"Software\SOLVIMEX");
            IRegistryKeyValue value = new DefaultRegistryKeyValue(accessor.SubKeyAccessor("RPlusTest"), "Width");

            value.SetValue(1366, RegistryValueKind.DWord);

            IRegistryValue read = value.GetValue();
            Assert.Equal(RegistryValueKind.DWord, read.GetValueKind());
            Assert.Equal(1366, read.GetValue());
        }
    }
}
