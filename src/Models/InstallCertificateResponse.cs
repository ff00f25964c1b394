namespace EDC.Platform.ServiceHelper.Models
{
    /// <summary>
    /// Response of the certificate installation
    /// </summary>
    public class InstallCertificateResponse : WinResponseBase
    {
        /// <summary>
        /// Thumbprint of the installed server certificate
        /// </summary>
        public string ServerHash { get; set; }
    }
}
