namespace EDC.Platform.ServiceHelper
{
    /// <summary>
    /// This class contains all the constants variables that needs to be used in ServiceHelper
    /// </summary>
    class ServiceHelperConstant
    {
        //Crtificate password to use after installing
        public static string CertificatePassword => "CERTIFICATE_PASSWORD_PLACEHOLDER";

        //Hash keys used in registry tostore ca hash, server hash
        public const string CaHashKey = "CaHashKey";
        /// <summary>
        /// Holds the thumbprint that UnInstallCertificate later uses to find the certificate to
        /// remove.
        /// </summary>
        public const string ServerHashKey = "ServerHashKey";

        /// <summary>
        /// Not const, so it can be changed at runtime.
        /// </summary>
        public static string MSG_INVALIDINPUT = "Invalid input provided";
        /// <summary>
        /// A definition used to open services in a service controller
        /// </summary>
        public const int STANDARD_RIGHTS_REQUIRED = 0xF0000;

        /// <summary>
        /// Service type constant, used to create a service in a service controller
        /// </summary>
        public const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        public const int SERVICE_KERNEL_DRIVER = 0x00000001;

    }
}
