namespace EDC.Platform.RegistryHelper.Models
{
    /// <summary>
    /// Names a registry value: key HKEY_LOCAL_MACHINE\ComponentName, value KeyName
    /// </summary>
    public class RegistryRequest
    {
        /// <summary>
        /// Registry key below HKEY_LOCAL_MACHINE
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// Name of the value inside the key
        /// </summary>
        public string KeyName { get; set; }
    }
}
