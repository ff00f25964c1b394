using EDC.Platform.Logging;
using EDC.Platform.RegistryHelper;
using EDC.Platform.RegistryHelper.Models;
using EDC.Platform.ServiceHelper.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace EDC.Platform.ServiceHelper
{
    /// <summary>
    /// All members are static, so callers use the class without an instance and no state is kept
    /// between calls apart from the files, registry values, store entries and netsh settings each
    /// call changes.
    /// </summary>
    internal class CertificateHelper
    {
        /// <summary>
        /// Check executable signature
        /// </summary>
        /// <returns></returns>
        private static bool IsWelnetorSigned()
        {
            // Starts false, so any exception, unsigned file or non-matching signer makes the check
            // report unsigned.
            bool isValidExecutable = false;
            try
            {
                //get executions assembly path
                string executablePath = Assembly.GetEntryAssembly().Location;
                // Runs Get-AuthenticodeSignature in an in-process PowerShell runspace that is
                // disposed after the check.
                using (PowerShell PowerShellInstance = PowerShell.Create())
                {

                    // use "AddScript" to add the contents of a script file to the end of the execution pipeline.
                    // use "AddCommand" to add individual commands/cmdlets to the end of the execution pipeline.
                    PowerShellInstance.AddCommand("Get-AuthenticodeSignature", true);
                    PowerShellInstance.AddParameter("FilePath", executablePath);
                    foreach (PSObject result in PowerShellInstance.Invoke<PSObject>())
                    {
                        if (result == null) { continue; }
                        // A result whose base object is not a Signature throws
                        // InvalidCastException, which the catch turns into false.
                        Signature signature = (Signature)result.BaseObject;
                        // Only a signature that verifies and chains to a trusted root counts.
                        if (signature == null || signature.Status != SignatureStatus.Valid) { continue; }
                        X509Certificate2 signerCertificate = signature.SignerCertificate;
                        if (signerCertificate == null) { continue; }
                        string certSubject = signerCertificate.Subject;
                        if (string.IsNullOrWhiteSpace(certSubject)) { continue; }
                        // Splitting "CN=Name, O=Org" on commas gives "CN=Name" and " O=Org"; Find
                        // takes the first item that begins exactly with "CN=", and Remove(0, 3)
                        // strips that prefix so only "Name" is compared, ignoring case, with the
                        // fixed publisher name.
                        List<string> subjectItems = certSubject.Split(',').ToList();
                        string commonName = subjectItems.Find(x => x.StartsWith("CN="));
                        if (string.IsNullOrWhiteSpace(commonName)) { continue; }
                        if (string.Equals(commonName.Remove(0, 3), "WELNETOR SYSTEMS PRIVATE LIMITED",
                            StringComparison.OrdinalIgnoreCase))
                        {
                            isValidExecutable = true;
                            // One matching signature is enough, so the loop stops at the first
                            // match.
                            break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("Error occured while checking valid certificate type " + ex.Message);
            }
            return isValidExecutable;
        }

        /// <summary>
        /// Checks that a value can be placed inside a command line without changing the command
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns></returns>
        private static bool IsSafeCommandArgument(string value)
        {
            // Returns true for null or for text without any of the listed characters, which
            // cmd.exe treats as quoting, chaining, redirection, escaping, variable expansion or
            // line breaks. For example "8443" passes and "8443&x" fails.
            return value == null || value.IndexOfAny(new[] { '"', '&', '|', '<', '>', '^', '%', '\r', '\n' }) < 0;
        }

        /// <summary>
        /// Installs a certificate to local machine store and binds the certificate with the specified port
        /// </summary>
        /// <param name="portNumber">Port number to bind</param>
        /// <returns></returns>
        public static WinResponseBase InstallCertificateBindPortAddFirewallRule(string portNumber, string productId, string ruleName, string description, string registryBase, bool IsSkipFirewallUpdates)
        {
            // Starts as a failure carrying the invalid-input message; each guard below replaces
            // that message, and ResponseCode changes only on the success path.
            WinResponseBase generalReturn = new WinResponseBase()
            {
                ResponseCode = -1,
                ResponseMessage = $"InstallCertificateBindPortAddFirewallRule(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            // The signature check runs before any input is validated, so an unsigned host gets
            // this message whatever the arguments are.
            if (!IsWelnetorSigned())
            {
                generalReturn.ResponseMessage = "Not a valid request to install the certificate, executable is not signed with Welnetor certificate.";
                return generalReturn;
            }
            if (string.IsNullOrWhiteSpace(portNumber))
            {
                generalReturn.ResponseMessage = "InstallCertificateBindPortAddFirewallRule(): 'Port Number' cannot be empty";
                return generalReturn;
            }
            if (string.IsNullOrWhiteSpace(ruleName))
            {
                generalReturn.ResponseMessage = "InstallCertificateBindPortAddFirewallRule(): 'Rule Name' cannot be empty";
                return generalReturn;
            }
            if (string.IsNullOrWhiteSpace(description))
            {
                generalReturn.ResponseMessage = "InstallCertificateBindPortAddFirewallRule(): 'Rule Description' cannot be empty";
                return generalReturn;
            }
            // Cleared so that the messages of each later step can be appended in order into one
            // summary.
            generalReturn.ResponseMessage = "";

            try
            {
                // Steps run in a fixed order: extract the resources, run the batch and read
                // thumbprints, delete the extracted files, bind the port, then update the
                // firewall. A failed copy or install leaves ResponseCode at -1 with only the
                // messages gathered so far.
                WinResponseBase certificateCopyResponse = CopyThirdPartyInstallers();
                generalReturn.ResponseMessage += certificateCopyResponse.ResponseMessage;
                if (certificateCopyResponse.ResponseCode == 0)
                {
                    InstallCertificateResponse installCertResponse = InstallCertificate(portNumber, registryBase);
                    generalReturn.ResponseMessage += installCertResponse.ResponseMessage;
                    // Binding needs only the thumbprint string carried in installCertResponse, not
                    // the extracted files, so they can be deleted before binding.
                    DeleteThirdPartyInstallers();
                    if (installCertResponse.ResponseCode == 0)
                    {
                        // ServerHash is null when the registry base was empty, so BindCertToPort
                        // then rejects the request, its message is appended and the install fails.
                        WinResponseBase bindCertResponse = BindCertToPort(portNumber, installCertResponse.ServerHash, productId);
                        generalReturn.ResponseMessage += bindCertResponse.ResponseMessage;

                        if (!IsSkipFirewallUpdates)
                        {
                            //always remove incase already registered
                            WinResponseBase firewallAddResponse = AddFirewallRule(portNumber, ruleName, description, true);
                            generalReturn.ResponseMessage += firewallAddResponse.ResponseMessage;
                        }

                        // Succeeds only when the port is bound; a failed firewall rule appears only in
                        // the message.
                        generalReturn.ResponseCode = bindCertResponse.ResponseCode;
                        // Tabs and line breaks from the netsh output are removed so the combined
                        // message stays on one line.
                        generalReturn.ResponseMessage = Regex.Replace(generalReturn.ResponseMessage, @"\t|\n|\r", "");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception replaces all messages gathered so far, and ResponseCode stays -1.
                generalReturn.ResponseMessage = $"InstallCertificateBindPortAddFirewallRule(): failed with error: {ex.Message}";
            }
            finally
            {
                // Also runs on early returns and exceptions. DeleteThirdPartyInstallers deletes
                // only when the folder exists and logs instead of throwing, so calling it again
                // after the call above does nothing.
                DeleteThirdPartyInstallers();
            }
            return generalReturn;
        }

        /// <summary>
        /// Copy third party application installers
        /// </summary>
        private static WinResponseBase CopyThirdPartyInstallers()
        {
            // Every manifest resource of this library, not only certificates, is written to a
            // Certificate folder beside the library file. Existing files of the same name are
            // overwritten by File.Create.
            WinResponseBase response = new WinResponseBase() { ResponseCode = -1 };
            try
            {
                //Copy embedded certificate files to the Certificate folder
                Assembly edcServerAssm = Assembly.GetExecutingAssembly();
                string destPath = Path.GetDirectoryName(edcServerAssm.Location) + "\\Certificate";
                string[] resourceNames = edcServerAssm.GetManifestResourceNames();
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }
                foreach (string resourceName in resourceNames)
                {
                    // Strips the namespace prefix, so
                    // "EDC.Platform.ServiceHelper.CertificateHelper.Certificate.InstallCert.bat"
                    // becomes "InstallCert.bat"; a resource without that prefix keeps its full
                    // name as its file name.
                    string filename = resourceName.Replace("EDC.Platform.ServiceHelper.CertificateHelper.Certificate.", string.Empty);
                    using (Stream source = edcServerAssm.GetManifestResourceStream(resourceName))
                    using (Stream destination = File.Create(destPath + "//" + filename))
                        source.CopyTo(destination);
                }
                // Reports success only after all resources are written; a failure partway leaves
                // earlier files behind for the caller's cleanup to remove.
                response.ResponseCode = 0;
                response.ResponseMessage = "CopyThirdPartyInstallers Done. ";
            }
            catch (Exception ex)
            {
                response.ResponseMessage = $"CopyThirdPartyInstallers failed. Error: {ex.Message} ";
            }
            return response;
        }

        /// <summary>
        /// Delete third party installers
        /// </summary>
        private static void DeleteThirdPartyInstallers()
        {
            // Deletes the extracted folder and everything in it recursively. Errors are only
            // logged, never thrown, so the method can be called from a finally block.
            try
            {
                string certPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Certificate";
                if (Directory.Exists(certPath))
                {
                    Directory.Delete(certPath, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"DeleteThirdPartyInstallers failed. Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Install certificate to the local store
        /// </summary>
        /// <param name="port">Port to bind.</param>
        /// <param name="registryBase">registrybase</param>
        /// <returns>response</returns>
        private static InstallCertificateResponse InstallCertificate(string port, string registryBase)
        {
            // A blank port returns -1 with the invalid-input message before anything runs.
            InstallCertificateResponse response = new InstallCertificateResponse()
            {
                ResponseCode = -1,
                ResponseMessage = $"InstallCertificate(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            if (string.IsNullOrWhiteSpace(port))
            {
                return response;
            }
            response.ResponseMessage = "";
            try
            {
                //install certificate
                WinResponseBase batchResponse = ExecuteBatch(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "\\Certificate\\InstallCert.bat");
                if (batchResponse.ResponseCode != 0)
                {
                    response.ResponseMessage = batchResponse.ResponseMessage;
                    return response;
                }
                //read certificate file
                string caCertificatePath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "\\Certificate\\WelnetorRootCA.pfx";
                string serverCertificatePath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "\\Certificate\\WelnetorEDCServer.pfx";

                //check if registry base is null! 
                if (string.IsNullOrWhiteSpace(registryBase))
                {
                    Logger.Instance.Info("InstallCertificate(): Registry hash update skipped as registry base received as empty.");
                    response.ResponseCode = 0;
                    response.ResponseMessage = "Certificate installation completed. ";
                    return response;
                }

                //Fetch CA certifcate hash
                X509Certificate2 caCertificate = new X509Certificate2(caCertificatePath, ServiceHelperConstant.CertificatePassword);
                string caHash = caCertificate.Thumbprint;
                //save in registry
                WinRegHelper.Instance.SaveRegistryData(new SaveRegistryRequest()
                {
                    ComponentName = registryBase,
                    KeyName = ServiceHelperConstant.CaHashKey,
                    Value = caHash
                });

                //Fetch server certificate hash
                X509Certificate2 serverCertificate = new X509Certificate2(serverCertificatePath, ServiceHelperConstant.CertificatePassword);
                // ServerHash is returned to the caller for binding and is also stored under
                // ServerHashKey, which UnInstallCertificate later reads to find the certificate to
                // remove.
                response.ServerHash = serverCertificate.Thumbprint;
                //save in registry
                WinRegHelper.Instance.SaveRegistryData(new SaveRegistryRequest()
                {
                    ComponentName = registryBase,
                    KeyName = ServiceHelperConstant.ServerHashKey,
                    Value = response.ServerHash
                });
                response.ResponseCode = 0;
                response.ResponseMessage = "Certificate installation completed. ";
            }
            catch (Exception ex)
            {
                // If the CA hash was saved before a later step threw, that registry value stays
                // and ResponseCode remains -1.
                response.ResponseMessage = $"InstallCertificate() {ex.Message}\n{ex.StackTrace}";
            }
            return response;
        }

        /// <summary>
        /// Binds the certificate with the port
        /// </summary>
        /// <param name="port">Port number to bind the certificate to</param>
        /// <param name="certHash">Certificate hash to bind</param>
        /// <returns></returns>
        public static WinResponseBase BindCertToPort(string port, string certHash, string productId)
        {
            WinResponseBase generalReturn = new WinResponseBase()
            {
                ResponseCode = -1,
                ResponseMessage = $"BindCertToPort(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            // A missing argument adds the received values to the invalid-input message so the log
            // shows which one was blank.
            if (string.IsNullOrWhiteSpace(port) || string.IsNullOrWhiteSpace(certHash) || string.IsNullOrWhiteSpace(productId))
            {
                generalReturn.ResponseMessage += $"port:'{port}', certHash:'{certHash}', productId:'{productId}'";
                return generalReturn;
            }
            if (!IsSafeCommandArgument(port) || !IsSafeCommandArgument(certHash) || !IsSafeCommandArgument(productId))
            {
                generalReturn.ResponseMessage = "BindCertToPort(): input contains invalid characters";
                return generalReturn;
            }

            try
            {
                RemoveCertificateBinding(port);
                var bindingResponse = CommandExecutionHelper.ExecuteCMDCommand($"netsh http add sslcert ipport=0.0.0.0:{port} certhash={certHash} appid={{{productId}}}");
                // The command's response becomes the result, so its ResponseCode (0 only for exit
                // code 0 with empty standard error) decides success, and the message is then
                // rebuilt from the cleaned output.
                generalReturn = bindingResponse;
                //format result to remove spaces and \n
                bindingResponse.Output = Regex.Replace(bindingResponse.Output, @"\t|\n|\r", "");
                generalReturn.ResponseMessage = generalReturn.ResponseCode == 0
                    ? $"BindCertToPort done, Output: '{bindingResponse.Output}'."
                    : $"BindCertToPort failed, Output: '{bindingResponse.Output}'.";
            }
            catch (Exception ex)
            {
                generalReturn.ResponseMessage = $"BindCertToPort() failed. Exception: {ex.Message}\n{ex.StackTrace}";
            }
            return generalReturn;
        }

        /// <summary>
        /// Adds a firewall rule to open the port
        /// </summary>
        /// <param name="portNumber">Port number to add the rule for</param>
        /// <returns></returns>
        public static WinResponseBase AddFirewallRule(string portNumber, string ruleName, string description, bool isRemoveOld = false)
        {
            // Guards run in order (port, rule name, description, then characters), and the first
            // one that fails sets the returned message.
            WinResponseBase generalReturn = new WinResponseBase()
            {
                ResponseCode = -1,
                ResponseMessage = $"AddFirewallRule(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            if (string.IsNullOrWhiteSpace(portNumber))
            {
                generalReturn.ResponseMessage = "AddFirewallRule(): 'Port Number' cannot be empty";
                return generalReturn;
            }
            if (string.IsNullOrWhiteSpace(ruleName))
            {
                generalReturn.ResponseMessage = "AddFirewallRule(): 'Rule Name' cannot be empty";
                return generalReturn;
            }
            if (string.IsNullOrWhiteSpace(description))
            {
                generalReturn.ResponseMessage = "AddFirewallRule(): 'Rule Description' cannot be empty";
                return generalReturn;
            }
            if (!IsSafeCommandArgument(portNumber) || !IsSafeCommandArgument(ruleName) || !IsSafeCommandArgument(description))
            {
                generalReturn.ResponseMessage = "AddFirewallRule(): input contains invalid characters";
                return generalReturn;
            }
            generalReturn.ResponseMessage = "";
            try
            {
                //Remove old rules
                if (isRemoveOld)
                {
                    // The removal's result is discarded, so a missing or undeletable old rule does
                    // not prevent adding the new one.
                    RemoveFirewallRule(ruleName, portNumber);
                }
                Logger.Instance.Info($"Adding firewall rule for port number:{portNumber}, rule name:{ruleName}");
                // Adds an inbound TCP allow rule for the port with edge traversal enabled. Rule
                // name and description are quoted, which is why a double quote is among the
                // rejected characters.
                var firewallResponse = CommandExecutionHelper.ExecuteCMDCommand($"netsh advfirewall firewall add rule name=\"{ruleName}\" dir=in action=allow protocol=TCP localport={portNumber} edge=\"yes\" description=\"{description}\"");
                //format result to remove spaces and \n
                firewallResponse.Output = Regex.Replace(firewallResponse.Output, @"\r\n?|\n", " ");
                // The netsh response, including its ResponseCode, becomes the result, and only its
                // message is rewritten below.
                generalReturn = firewallResponse;
                if (generalReturn.ResponseCode == 0)
                {
                    generalReturn.ResponseMessage = $"Adding firewall rule for port '{portNumber}' done, Output: '{firewallResponse.Output}'.";
                    Logger.Instance.Info(generalReturn.ResponseMessage);
                }
                else
                {
                    generalReturn.ResponseMessage = $"Adding firewall rule for port '{portNumber}' failed, Output: '{firewallResponse.Output}'";
                    Logger.Instance.Error(generalReturn.ResponseMessage);
                }
            }
            catch (Exception ex)
            {
                generalReturn.ResponseMessage = $"Adding firewall rule for port '{portNumber}' failed. Exception: {ex.Message}";
                Logger.Instance.Error(generalReturn.ResponseMessage);
            }
            return generalReturn;
        }

        /// <summary>
        /// Removes the certificate binding from the port
        /// </summary>
        /// <param name="port">Port number to remove the binding from</param>
        /// <returns></returns>
        public static WinResponseBase RemoveCertificateBinding(string port)
        {
            // Returns the raw netsh response. Deleting a binding that does not exist makes netsh
            // fail, so -1 here can simply mean there was nothing to remove.
            WinResponseBase generalReturn = new WinResponseBase()
            {
                ResponseCode = -1,
                ResponseMessage = $"RemoveCertificateBinding(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            // A blank port or one containing cmd.exe metacharacters returns -1 with the
            // invalid-input message and runs nothing.
            if (string.IsNullOrWhiteSpace(port) || !IsSafeCommandArgument(port))
            {
                return generalReturn;
            }
            try
            {
                var bindingResponse = CommandExecutionHelper.ExecuteCMDCommand($"netsh http delete sslcert ipport=0.0.0.0:{port}");
                generalReturn = bindingResponse;
            }
            catch (Exception ex)
            {
                generalReturn.ResponseMessage = $"Unable to remove certificate binding. Exception: {ex.Message}";
            }
            return generalReturn;
        }

        /// <summary>
        /// Removes a firewall rule which was added to open the port
        /// </summary>
        /// <param name="ruleName">Firewall rule name</param>
        /// <param name="portNumber">Port number to remove the rule for</param>
        /// <returns></returns>
        public static WinResponseBase RemoveFirewallRule(string ruleName, string portNumber)
        {
            WinResponseBase generalReturn = new WinResponseBase()
            {
                ResponseCode = -1,
                ResponseMessage = $"RemoveFirewallRule(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            if (string.IsNullOrWhiteSpace(portNumber))
            {
                generalReturn.ResponseMessage = "RemoveFirewallRule(): 'Port Number' cannot be empty";
                return generalReturn;
            }
            if (string.IsNullOrWhiteSpace(ruleName))
            {
                generalReturn.ResponseMessage = "RemoveFirewallRule(): 'Rule Name' cannot be empty";
                return generalReturn;
            }
            if (!IsSafeCommandArgument(portNumber) || !IsSafeCommandArgument(ruleName))
            {
                generalReturn.ResponseMessage = "RemoveFirewallRule(): input contains invalid characters";
                return generalReturn;
            }
            generalReturn.ResponseMessage = "";
            // Stays at -1 unless the delete below runs. When no rule matches, the method returns
            // -1 with an empty message.
            var response = new ExecuteCMDResponse() { ResponseCode = -1 };
            try
            {
                //check whether firewall rule exists
                var queryResponse = CommandExecutionHelper.ExecuteCMDCommand($"netsh advfirewall firewall show rule name=\"{ruleName}\"");
                // The test reads Output rather than ResponseCode because ExecuteCMDCommand fills
                // Output before flagging a failed command, so the "no rules" text is still visible
                // when netsh exits with an error.
                if (queryResponse != null && queryResponse.Output != null && !queryResponse.Output.Contains("No rules match the specified criteria."))
                {
                    response = CommandExecutionHelper.ExecuteCMDCommand($"netsh advfirewall firewall delete rule name=\"{ruleName}\" protocol=tcp localport={portNumber}");
                    //format result to remove spaces and \n
                    response.Output = Regex.Replace(response.Output, @"\r\n?|\n", " ");
                    generalReturn = response;
                    if (generalReturn.ResponseCode == 0)
                    {
                        generalReturn.ResponseMessage = $"Remove firewall rule for port '{portNumber}' done. Output: {response.Output}";
                        Logger.Instance.Info(generalReturn.ResponseMessage);
                    }
                    else
                    {
                        generalReturn.ResponseMessage = $"Remove firewall rule for port '{portNumber}' failed. Error: {response.Output}";
                        Logger.Instance.Error(generalReturn.ResponseMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                generalReturn.ResponseMessage = $"Remove Firewall rule failed. Exception: {ex.Message}";
            }
            return generalReturn;
        }

        /// <summary>
        /// Points to the path where a certifcate was installed.
        /// Execute the batchfile to installs certifcate to path.
        /// </summary>
        /// <param name="MakeInstallerPath">Make installer path</param>
        /// <returns></returns>
        public static WinResponseBase ExecuteBatch(string MakeInstallerPath, bool IsWaitForExit = true)
        {
            // A blank path returns -1 with the invalid-input message before any process starts.
            WinResponseBase generalReturn = new WinResponseBase()
            {
                ResponseCode = -1,
                ResponseMessage = $"ExecuteBatch(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            if (string.IsNullOrWhiteSpace(MakeInstallerPath))
            {
                return generalReturn;
            }
            try
            {
                // The working directory is the batch file's own folder, so relative paths inside
                // the batch resolve against the extracted Certificate folder.
                ProcessStartInfo processInfo = new ProcessStartInfo { FileName = MakeInstallerPath, WorkingDirectory = Directory.GetParent(MakeInstallerPath).FullName, WindowStyle = ProcessWindowStyle.Hidden };
                Process process = new Process { StartInfo = processInfo };
                process.Start();
                // With IsWaitForExit false the method returns right after starting the batch and
                // cannot tell whether it finished.
                if (IsWaitForExit)
                {
                    process.WaitForExit();
                }
                // Close releases the process handle without ending the process. The exit code is
                // never read, so success here only means the process started.
                process.Close();
                generalReturn.ResponseCode = 0;
                generalReturn.ResponseMessage = "";
            }
            catch (Exception ex)
            {
                generalReturn.ResponseMessage = $"Execute batch failed. Exception: {ex.Message}";
            }
            return generalReturn;
        }

        /// <summary>
        /// UnInstall certificate
        /// </summary>
        /// <returns></returns>
        public static WinResponseBase UnInstallCertificate(string port, string serviceName, string registryBase)
        {
            // If anything throws, the catch only logs, and the result keeps -1 with its initial
            // invalid-input message.
            WinResponseBase generalReturn = new WinResponseBase()
            {
                ResponseCode = -1,
                ResponseMessage = $"UnInstallCertificate(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            try
            {
                Logger.Instance.Info($"Removing certificate for port number {port}");
                // The same signature gate as install runs before anything is removed, so an
                // unsigned host changes nothing.
                if (!IsWelnetorSigned())
                {
                    generalReturn.ResponseMessage = "Not a valid request to un-install the certificate, executable is not signed with Welnetor certificate.";
                    return generalReturn;
                }
                // The binding delete runs only when the port passes the character check, and its
                // result is ignored, so a missing binding does not stop the uninstall.
                if (IsSafeCommandArgument(port))
                {
                    CommandExecutionHelper.ExecuteCMDCommand($"netsh http delete sslcert ipport=0.0.0.0:{port}");
                }
                // Opens the machine-wide personal store for writing, which requires rights to
                // change local machine certificates, and the open throws without them.
                X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                // IncludeArchived makes archived certificates visible to the search as well.
                certStore.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);
                // Finds the server certificate by the thumbprint saved during install; if the
                // registry read fails, no certificate is removed.
                RegistryResponseData hashData = WinRegHelper.Instance.GetRegistryData(new RegistryRequest()
                {
                    ComponentName = registryBase,
                    KeyName = ServiceHelperConstant.ServerHashKey
                });
                if (hashData.ResponseCode == 0)
                {
                    // validOnly is false so that an expired or untrusted certificate is removed too.
                    foreach (X509Certificate2 cert in certStore.Certificates.Find(
                    X509FindType.FindByThumbprint,
                    hashData.Value,
                    false)
                    )
                    {
                        // Writes each removed certificate's subject to standard output in addition
                        // to the logger messages.
                        Console.WriteLine(cert.SubjectName.Name);
                        certStore.Remove(cert);
                    }
                    Logger.Instance.Info("certificate Removed");
                }
                // Closed before the firewall step so the store is released even if only the
                // firewall delete follows.
                certStore.Close();
                Logger.Instance.Info("Removing firewall");
                // The firewall rule is deleted by the service name passed in, which must match the
                // rule name used at install for the delete to find it.
                if (IsSafeCommandArgument(port) && IsSafeCommandArgument(serviceName))
                {
                    CommandExecutionHelper.ExecuteCMDCommand($"netsh advfirewall firewall delete rule name=\"{serviceName}\" protocol=tcp localport={port}");
                }
                Logger.Instance.Info("Firewall Removed");
                // Reports success even when individual netsh deletes or the registry read failed,
                // because those results are not checked; only an exception leaves -1.
                generalReturn.ResponseCode = 0;
                generalReturn.ResponseMessage = "Successfully removed the certificate and firewall entry";
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"UnInstallCertificate failed {ex.Message}\n{ex.StackTrace}");
            }

            return generalReturn;
        }
    }
}
