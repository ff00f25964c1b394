/*
 * Runs one library job picked by the first argument and passes the remaining arguments through in
 * order. It then prints the response code and message, and for cmd also the captured output. An
 * unknown job prints the usage text and returns 1. So does a missing argument, which raises
 * IndexOutOfRangeException, or a true/false argument that bool.Parse rejects, which raises
 * FormatException.
 */
using EDC.Platform.ServiceHelper.Models;
using System;

namespace EDC.Platform.ServiceHelper.Example
{
    /// <summary>
    /// Calls one job of the library with the arguments in the method's parameter order and prints
    /// the response
    /// </summary>
    internal class Program
    {
        private const string Usage = @"Usage: ServiceHelperExample <job> <arguments...>
  cmd <command> [isWaitForExit]
  install <port> <productId> <ruleName> <description> <registryBase> <isSkipFirewallUpdates>
  bind <port> <certHash> <productId>
  addrule <port> <ruleName> <description> [isRemoveOld]
  unbind <port>
  removerule <ruleName> <port>
  batch <path> [isWaitForExit]
  uninstall <port> <serviceName> <registryBase>";

        private static int Main(string[] args)
        {
            // Every switch branch either assigns response or returns, so it is definitely assigned
            // when the printing below is reached.
            WinResponseBase response;
            try
            {
                // With no arguments at all, args[0] throws IndexOutOfRangeException, which the
                // catch below turns into the usage text.
                switch (args[0])
                {
                    case "cmd":
                        // isWaitForExit is optional and defaults to true, so "cmd dir" waits for
                        // the command to finish.
                        response = CommandExecutionHelper.ExecuteCMDCommand(args[1], Flag(args, 2, true));
                        break;
                    case "install":
                        // isSkipFirewallUpdates is required here; bool.Parse takes "true" or
                        // "false" in any letter case, and a value such as "yes" raises
                        // FormatException.
                        response = CertificateHelper.InstallCertificateBindPortAddFirewallRule(args[1], args[2], args[3], args[4], args[5], bool.Parse(args[6]));
                        break;
                    case "bind":
                        response = CertificateHelper.BindCertToPort(args[1], args[2], args[3]);
                        break;
                    case "addrule":
                        // isRemoveOld is optional and defaults to false.
                        response = CertificateHelper.AddFirewallRule(args[1], args[2], args[3], Flag(args, 4, false));
                        break;
                    case "unbind":
                        response = CertificateHelper.RemoveCertificateBinding(args[1]);
                        break;
                    case "removerule":
                        response = CertificateHelper.RemoveFirewallRule(args[1], args[2]);
                        break;
                    case "batch":
                        response = CertificateHelper.ExecuteBatch(args[1], Flag(args, 2, true));
                        break;
                    case "uninstall":
                        response = CertificateHelper.UnInstallCertificate(args[1], args[2], args[3]);
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 1;
                }
            }
            catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException)
            {
                // The filter also catches these two exception types when the called helper throws
                // them, and reports them as usage errors; other exceptions leave Main unhandled.
                Console.Error.WriteLine(Usage);
                return 1;
            }
            Console.WriteLine($"ResponseCode: {response.ResponseCode}");
            Console.WriteLine($"ResponseMessage: {response.ResponseMessage}");
            if (args[0] == "cmd")
            {
                // The cast holds only because the cmd branch assigned the result of
                // ExecuteCMDCommand.
                Console.WriteLine($"Output: {((ExecuteCMDResponse)response).Output}");
            }
            // Returns 0 whatever ResponseCode says; the exit code reflects only whether the
            // arguments could be dispatched.
            return 0;
        }

        /// <summary>
        /// Reads an optional true/false argument
        /// </summary>
        private static bool Flag(string[] args, int index, bool defaultValue)
        {
            // For example, args {"cmd", "dir"} with index 2 has length 2, which is not greater
            // than 2, so the default is returned.
            return args.Length > index ? bool.Parse(args[index]) : defaultValue;
        }
    }
}
