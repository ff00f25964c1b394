using EDC.Platform.Logging;
using EDC.Platform.ServiceHelper.Models;
using System;
using System.Diagnostics;

namespace EDC.Platform.ServiceHelper
{
    /// <summary>
    /// Command helper
    /// </summary>
    public class CommandExecutionHelper
    {
        /// <summary>
        /// Executes the provided command via a CMD file
        /// </summary>
        /// <param name="command">The command to execute</param>
        /// <param name="IsWaitForExit">whether to exit or not</param>
        /// <returns></returns>
        public static ExecuteCMDResponse ExecuteCMDCommand(string command, bool IsWaitForExit = true)
        {
            ExecuteCMDResponse generalReturn = new ExecuteCMDResponse()
            {
                ResponseCode = -1,
                ResponseMessage = $"ExecuteCMDCommand(): {ServiceHelperConstant.MSG_INVALIDINPUT}",
            };
            if (string.IsNullOrWhiteSpace(command))
            {
                return generalReturn;
            }
            try
            {
                // Runs through cmd.exe /c, so the command text is parsed by the shell; callers
                // must keep user values free of shell characters.
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = "cmd.exe";
                info.CreateNoWindow = true;
                info.UseShellExecute = false;
                info.RedirectStandardError = true;
                info.RedirectStandardOutput = true;
                info.Arguments = "/c " + command;
                Process exec = Process.Start(info);
                // Both redirected streams are read while the child runs, standard error in the
                // background, so a child that fills either pipe buffer cannot stall.
                var errorReader = exec.StandardError.ReadToEndAsync();
                generalReturn.Output = exec.StandardOutput.ReadToEnd();
                generalReturn.Error = errorReader.Result;
                if (IsWaitForExit)
                {
                    exec.WaitForExit();
                }
                generalReturn.ExitCode = exec.ExitCode;
                exec.Close();

                // Any text on standard error counts as failure even when the exit code is zero.
                if (generalReturn.ExitCode != 0 || !string.IsNullOrEmpty(generalReturn.Error))
                {
                    // Thrown only to reach the catch, which turns it into a ResponseCode of -1
                    // while keeping Output, Error and ExitCode.
                    throw new Exception(generalReturn.Error + Environment.NewLine + generalReturn);
                }

                generalReturn.ResponseCode = 0;
                generalReturn.ResponseMessage = generalReturn.Output;
            }
            catch (Exception ex)
            {
                generalReturn.ResponseMessage = $"Execute CMD Command failed. Exception: {ex.Message}";
            }
            return generalReturn;
        }
    }
}
