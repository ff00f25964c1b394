namespace EDC.Platform.RegistryHelper.Models
{
    /// <summary>
    /// Registry value to save
    /// </summary>
    public class SaveRegistryRequest : RegistryRequest
    {
        /// <summary>
        /// Value to store
        /// </summary>
        public string Value { get; set; }
    }
}
