/*
 * Saves a string value under a fresh key below HKEY_LOCAL_MACHINE, reads it back, and checks that
 * a missing value in an existing key and a missing key both give a non-zero ResponseCode. It ends
 * by deleting the key tree it created.
 */
using EDC.Platform.RegistryHelper;
using EDC.Platform.RegistryHelper.Models;
using Microsoft.Win32;
using System;
using Xunit;

namespace EDC.Platform.ServiceHelper.Tests
{
    public class WinRegHelperTests
    {
        [Fact]
        public void SaveRegistryData_ThenGetRegistryData_ReturnsValue_AndMissingValueIsAnError()
        {
            // The GUID suffix gives each run its own key, so earlier runs cannot supply the values
            // read here.
            string component = @"SOFTWARE\EDCServiceHelperTests\" + Guid.NewGuid().ToString("N");
            WinRegHelper.Instance.SaveRegistryData(new SaveRegistryRequest() { ComponentName = component, KeyName = "ServerHashKey", Value = "ABC123" });

            RegistryResponseData saved = WinRegHelper.Instance.GetRegistryData(new RegistryRequest() { ComponentName = component, KeyName = "ServerHashKey" });
            RegistryResponseData missingValue = WinRegHelper.Instance.GetRegistryData(new RegistryRequest() { ComponentName = component, KeyName = "CaHashKey" });
            // The "Missing" suffix names a key that is never created, so OpenSubKey finds nothing
            // and the code stays -1.
            RegistryResponseData missingKey = WinRegHelper.Instance.GetRegistryData(new RegistryRequest() { ComponentName = component + "Missing", KeyName = "ServerHashKey" });

            Assert.Equal(0, saved.ResponseCode);
            Assert.Equal("ABC123", saved.Value);
            Assert.NotEqual(0, missingValue.ResponseCode);
            Assert.NotEqual(0, missingKey.ResponseCode);
            // The cleanup runs after the asserts, so it is reached only when they all pass.
            Registry.LocalMachine.DeleteSubKeyTree(component);
        }
    }
}
