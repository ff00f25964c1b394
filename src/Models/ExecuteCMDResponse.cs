namespace EDC.Platform.ServiceHelper.Models
{
    /// <summary>
    /// Response of a command executed through cmd.exe
    /// </summary>
    public class ExecuteCMDResponse : WinResponseBase
    {
        /// <summary>
        /// Text written to standard output
        /// </summary>
        public string Output { get; set; }

        /// <summary>
        /// Text written to standard error
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Exit code of the command
        /// </summary>
        public int ExitCode { get; set; }
    }
}
