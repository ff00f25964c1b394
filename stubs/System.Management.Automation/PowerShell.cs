// Stand-in for Windows PowerShell (System.Management.Automation), a host program that this machine
// lacks. It offers only the members the library calls and runs one command, Get-AuthenticodeSignature,
// by verifying the Authenticode signature of the file named by FilePath with Mono's own verifier.
using Mono.Security.Authenticode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;

namespace System.Management.Automation
{
    /// <summary>
    /// Runs a single command with its parameters
    /// </summary>
    public sealed class PowerShell : IDisposable
    {
        private string command;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private PowerShell() { }

        /// <summary>
        /// Creates an empty pipeline
        /// </summary>
        public static PowerShell Create()
        {
            return new PowerShell();
        }

        /// <summary>
        /// Sets the command to run
        /// </summary>
        public PowerShell AddCommand(string cmdlet, bool useLocalScope)
        {
            command = cmdlet;
            return this;
        }

        /// <summary>
        /// Adds a named parameter to the command
        /// </summary>
        public PowerShell AddParameter(string parameterName, object value)
        {
            parameters[parameterName] = value;
            return this;
        }

        /// <summary>
        /// Runs the command; only Get-AuthenticodeSignature is known
        /// </summary>
        public Collection<T> Invoke<T>()
        {
            if (!string.Equals(command, "Get-AuthenticodeSignature", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException($"The term '{command}' is not recognized by this stand-in.");
            }
            X509Certificate2 signer = null;
            SignatureStatus status = SignatureStatus.NotSigned;
            try
            {
                AuthenticodeDeformatter verifier = new AuthenticodeDeformatter((string)parameters["FilePath"]);
                if (verifier.SigningCertificate != null)
                {
                    signer = new X509Certificate2(verifier.SigningCertificate.RawData);
                    // IsTrusted checks the signer's chain and sets Reason: 0 when the file hash
                    // and chain both hold, 2 when the file changed after signing.
                    status = verifier.IsTrusted() && verifier.Reason == 0 ? SignatureStatus.Valid
                        : verifier.Reason == 2 ? SignatureStatus.HashMismatch : SignatureStatus.NotTrusted;
                }
            }
            catch (Exception)
            {
                // Unreadable file: the signature has no signer certificate.
            }
            return new Collection<T> { (T)(object)new PSObject(new Signature(signer, status)) };
        }

        /// <summary>
        /// Releases the pipeline
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// Wraps a command result
    /// </summary>
    public class PSObject
    {
        /// <summary>
        /// Wraps the given object
        /// </summary>
        public PSObject(object obj)
        {
            BaseObject = obj;
        }

        /// <summary>
        /// The wrapped object
        /// </summary>
        public object BaseObject { get; }
    }

    /// <summary>
    /// Authenticode signature of a file
    /// </summary>
    public class Signature
    {
        internal Signature(X509Certificate2 signerCertificate, SignatureStatus status)
        {
            SignerCertificate = signerCertificate;
            Status = status;
        }

        /// <summary>
        /// Whether the signature verifies and its signer is trusted
        /// </summary>
        public SignatureStatus Status { get; }

        /// <summary>
        /// Certificate that signed the file, or null when it is unsigned
        /// </summary>
        public X509Certificate2 SignerCertificate { get; }
    }

    /// <summary>
    /// Outcome of verifying a signature
    /// </summary>
    public enum SignatureStatus
    {
        Valid,
        NotSigned,
        HashMismatch,
        NotTrusted
    }
}
