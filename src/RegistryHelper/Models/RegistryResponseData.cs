namespace EDC.Platform.RegistryHelper.Models
{
    /// <summary>
    /// Result of a registry operation
    /// </summary>
    public class RegistryResponseData
    {
        /// <summary>
        /// 0 on success, non-zero when the key or value is missing or the operation failed
        /// </summary>
        public int ResponseCode { get; set; }

        /// <summary>
        /// Value read from the registry
        /// </summary>
        public string Value { get; set; }
    }
}
