/*
 * Tests the certificate, binding, firewall and batch jobs end to end, reading back the state that
 * netsh calls leave in a folder. xUnit builds a new instance for each test, so each test gets its
 * own random folder, which the constructor publishes through NETSH_STATE_DIR before any helper
 * runs. Binding and Rules read the recorded binding file and rule lines from that folder, giving
 * null or an empty array when nothing was written.
 */
using EDC.Platform.ServiceHelper.Models;
using System;
using System.IO;
using Xunit;

namespace EDC.Platform.ServiceHelper.Tests
{
    /// <summary>
    /// Runs the jobs through the netsh stand-in, each test with its own state folder
    /// </summary>
    public class CertificateHelperTests
    {
        private const string ProductId = "5f2ad3c6-0d4e-4a51-9a8b-3c1e7f6a9b20";
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the folder name is unique per
        /// test instance; the folder itself is not created here.
        /// </summary>
        private readonly string stateDir = Path.Combine(Path.GetTempPath(), "netsh-" + Guid.NewGuid().ToString("N"));

        public CertificateHelperTests()
        {
            // The variable is process-wide and must be set before the first helper call, so that
            // call writes into this test's folder.
            Environment.SetEnvironmentVariable("NETSH_STATE_DIR", stateDir);
        }

        private string Binding(string port)
        {
            string file = Path.Combine(stateDir, "sslcert", "0.0.0.0_" + port);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        private string[] Rules()
        {
            // One line per rule with tab-separated fields, as in the line asserted in
            // AddFirewallRule_RemovingOld_LeavesOneRule.
            string file = Path.Combine(stateDir, "rules");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        [Fact]
        public void BindCertToPort_RecordsBinding_AndReplacesAnExistingOne()
        {
            WinResponseBase first = CertificateHelper.BindCertToPort("8443", "AAAA", ProductId);
            // Binding the same port twice must succeed both times, with the second hash replacing
            // the first.
            WinResponseBase second = CertificateHelper.BindCertToPort("8443", "BBBB", ProductId);

            Assert.Equal(0, first.ResponseCode);
            Assert.Equal(0, second.ResponseCode);
            Assert.StartsWith("BindCertToPort done, Output: 'SSL Certificate successfully added", second.ResponseMessage);
            // In the interpolated string, "{{" and "}}" yield single braces, so the expected text
            // ends in appid={<ProductId>}.
            Assert.Equal($"ipport=0.0.0.0:8443 certhash=BBBB appid={{{ProductId}}}", Binding("8443").Trim());
        }

        [Fact]
        public void BindCertToPort_RefusesEmptyAndUnsafeValues()
        {
            WinResponseBase empty = CertificateHelper.BindCertToPort("8443", "", ProductId);
            // The '&' makes the input invalid, so nothing reaches netsh and, together with the
            // empty hash above, no binding file exists afterwards.
            WinResponseBase unsafeValue = CertificateHelper.BindCertToPort("8443", "AAAA&touch x", ProductId);

            Assert.Equal(-1, empty.ResponseCode);
            Assert.Equal($"BindCertToPort(): Invalid input providedport:'8443', certHash:'', productId:'{ProductId}'", empty.ResponseMessage);
            Assert.Equal("BindCertToPort(): input contains invalid characters", unsafeValue.ResponseMessage);
            Assert.Null(Binding("8443"));
        }

        [Fact]
        public void AddFirewallRule_RemovingOld_LeavesOneRule()
        {
            CertificateHelper.AddFirewallRule("8443", "EDC Server", "EDC HTTPS port", true);
            // With isRemoveOld true, the rule named "EDC Server" is removed before being added
            // again, so two calls leave exactly one line.
            WinResponseBase second = CertificateHelper.AddFirewallRule("8443", "EDC Server", "EDC HTTPS port", true);

            Assert.Equal(0, second.ResponseCode);
            Assert.Equal("Adding firewall rule for port '8443' done, Output: 'Ok. '.", second.ResponseMessage);
            Assert.Equal(new[] { "EDC Server\tin\tTCP\t8443\tallow\tyes\tEDC HTTPS port" }, Rules());
        }

        [Fact]
        public void AddFirewallRule_RefusesEmptyNameAndQuotedDescription()
        {
            // A name of only a space counts as empty, and a double quote anywhere in the
            // description is refused.
            WinResponseBase emptyName = CertificateHelper.AddFirewallRule("8443", " ", "EDC HTTPS port");
            WinResponseBase quoted = CertificateHelper.AddFirewallRule("8443", "EDC Server", "EDC \"HTTPS\" port");

            Assert.Equal("AddFirewallRule(): 'Rule Name' cannot be empty", emptyName.ResponseMessage);
            Assert.Equal("AddFirewallRule(): input contains invalid characters", quoted.ResponseMessage);
            Assert.Empty(Rules());
        }

        [Fact]
        public void RemoveCertificateBinding_RemovesBinding()
        {
            CertificateHelper.BindCertToPort("8443", "AAAA", ProductId);

            WinResponseBase response = CertificateHelper.RemoveCertificateBinding("8443");

            Assert.Equal(0, response.ResponseCode);
            Assert.Null(Binding("8443"));
        }

        [Fact]
        public void RemoveFirewallRule_RemovesExistingRule_AndAnswersMinusOneWhenNoneMatches()
        {
            CertificateHelper.AddFirewallRule("8443", "EDC Server", "EDC HTTPS port");

            WinResponseBase removed = CertificateHelper.RemoveFirewallRule("EDC Server", "8443");
            // The rule is already gone on the second call, which yields -1 and an empty message
            // rather than an exception.
            WinResponseBase missing = CertificateHelper.RemoveFirewallRule("EDC Server", "8443");

            Assert.Equal(0, removed.ResponseCode);
            Assert.StartsWith("Remove firewall rule for port '8443' done.", removed.ResponseMessage);
            Assert.Empty(Rules());
            Assert.Equal(-1, missing.ResponseCode);
            Assert.Equal("", missing.ResponseMessage);
        }

        [Fact]
        public void ExecuteBatch_RunsFileFromItsFolderAndWaits_AndRefusesEmptyPath()
        {
            // The constructor only names the folder, so it must exist before the script is written
            // into it.
            Directory.CreateDirectory(stateDir);
            string batch = Path.Combine(stateDir, "install.sh");
            // The script sleeps for a second and then writes its working directory to a relative
            // file, so ran.txt appears in stateDir only if the batch runs from its own folder. It
            // is complete when read only if ExecuteBatch waited, which is the default.
            File.WriteAllText(batch, "#!/bin/sh\nsleep 1\npwd > ran.txt\n");
            CommandExecutionHelper.ExecuteCMDCommand($"chmod +x {batch}");

            WinResponseBase response = CertificateHelper.ExecuteBatch(batch);
            WinResponseBase empty = CertificateHelper.ExecuteBatch("");

            Assert.Equal(0, response.ResponseCode);
            Assert.Equal(stateDir, File.ReadAllText(Path.Combine(stateDir, "ran.txt")).Trim());
            Assert.Equal("ExecuteBatch(): Invalid input provided", empty.ResponseMessage);
        }

        [Fact]
        public void InstallCertificateBindPortAddFirewallRule_UnsignedExecutable_IsRefusedAndLeavesNothing()
        {
            // The running executable carries no accepted signature, so the request is refused
            // before any step runs: no binding, no rule, and no Certificate folder beside the
            // library assembly.
            WinResponseBase response = CertificateHelper.InstallCertificateBindPortAddFirewallRule("8443", ProductId, "EDC Server", "EDC HTTPS port", @"SOFTWARE\EDCServiceHelperTests", false);

            Assert.Equal(-1, response.ResponseCode);
            Assert.Equal("Not a valid request to install the certificate, executable is not signed with Welnetor certificate.", response.ResponseMessage);
            Assert.Null(Binding("8443"));
            Assert.Empty(Rules());
            Assert.False(Directory.Exists(Path.Combine(Path.GetDirectoryName(typeof(CertificateHelper).Assembly.Location), "Certificate")));
        }

        [Fact]
        public void UnInstallCertificate_UnsignedExecutable_IsRefusedAndLeavesBindingAndRule()
        {
            // The binding and rule are set up first so the test can show that a refused uninstall
            // leaves both in place.
            CertificateHelper.BindCertToPort("8443", "AAAA", ProductId);
            CertificateHelper.AddFirewallRule("8443", "EDC Server", "EDC HTTPS port");

            WinResponseBase response = CertificateHelper.UnInstallCertificate("8443", "EDC Server", @"SOFTWARE\EDCServiceHelperTests");

            Assert.Equal(-1, response.ResponseCode);
            Assert.Equal("Not a valid request to un-install the certificate, executable is not signed with Welnetor certificate.", response.ResponseMessage);
            Assert.NotNull(Binding("8443"));
            Assert.Single(Rules());
        }
    }
}
