// Stand-in for Windows PowerShell (System.Management.Automation), a host program that this machine
// lacks. It offers only the members the library calls and runs one command, Get-AuthenticodeSignature,
// by reading the Authenticode signer of the file named by FilePath.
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
            try
            {
                signer = new X509Certificate2(X509Certificate.CreateFromSignedFile((string)parameters["FilePath"]));
            }
            catch (Exception)
            {
                // Unsigned or unreadable file: the signature has no signer certificate.
            }
            return new Collection<T> { (T)(object)new PSObject(new Signature(signer)) };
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
        internal Signature(X509Certificate2 signerCertificate)
        {
            SignerCertificate = signerCertificate;
        }

        /// <summary>
        /// Certificate that signed the file, or null when it is unsigned
        /// </summary>
        public X509Certificate2 SignerCertificate { get; }
    }
}
