using EDC.Platform.Logging;
using EDC.Platform.RegistryHelper.Models;
using Microsoft.Win32;
using System;

namespace EDC.Platform.RegistryHelper
{
    /// <summary>
    /// Saves and reads string values under HKEY_LOCAL_MACHINE
    /// </summary>
    public class WinRegHelper
    {
        /// <summary>
        /// Shared helper instance
        /// </summary>
        public static WinRegHelper Instance { get; } = new WinRegHelper();

        private WinRegHelper() { }

        /// <summary>
        /// Saves a value, creating the key when it does not exist
        /// </summary>
        /// <param name="request">Key, value name and value to save</param>
        /// <returns></returns>
        public RegistryResponseData SaveRegistryData(SaveRegistryRequest request)
        {
            RegistryResponseData generalReturn = new RegistryResponseData() { ResponseCode = -1 };
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(request.ComponentName))
                {
                    key.SetValue(request.KeyName, request.Value);
                }
                generalReturn.ResponseCode = 0;
                generalReturn.Value = request.Value;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"SaveRegistryData failed. Error: {ex.Message}");
            }
            return generalReturn;
        }

        /// <summary>
        /// Reads a value; ResponseCode stays non-zero when the key or value is missing
        /// </summary>
        /// <param name="request">Key and value name to read</param>
        /// <returns></returns>
        public RegistryResponseData GetRegistryData(RegistryRequest request)
        {
            RegistryResponseData generalReturn = new RegistryResponseData() { ResponseCode = -1 };
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(request.ComponentName))
                {
                    object value = key?.GetValue(request.KeyName);
                    if (value != null)
                    {
                        generalReturn.ResponseCode = 0;
                        generalReturn.Value = value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"GetRegistryData failed. Error: {ex.Message}");
            }
            return generalReturn;
        }
    }
}
