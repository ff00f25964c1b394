/*
 * Runs real shell commands through ExecuteCMDCommand and checks what the response carries: stdout
 * on success, and the rejection of blank input. On failure it checks that stdout, stderr and the
 * exit code are kept separately, and that output far larger than a pipe buffer comes back whole.
 */
using EDC.Platform.ServiceHelper.Models;
using System.Threading.Tasks;
using Xunit;

namespace EDC.Platform.ServiceHelper.Tests
{
    public class CommandExecutionHelperTests
    {
        [Fact]
        public void ExecuteCMDCommand_ReturnsOutputOfCommand()
        {
            // The pipe shows the text is run by a shell; on success ResponseMessage repeats
            // Output.
            ExecuteCMDResponse response = CommandExecutionHelper.ExecuteCMDCommand("echo hello world | tr a-z A-Z");

            Assert.Equal(0, response.ResponseCode);
            Assert.Equal("HELLO WORLD", response.Output.Trim());
            Assert.Equal(response.Output, response.ResponseMessage);
        }

        [Fact]
        public void ExecuteCMDCommand_EmptyCommand_ReturnsInvalidInput()
        {
            ExecuteCMDResponse response = CommandExecutionHelper.ExecuteCMDCommand(" ");

            Assert.Equal(-1, response.ResponseCode);
            Assert.Equal("ExecuteCMDCommand(): Invalid input provided", response.ResponseMessage);
        }

        [Fact]
        public void ExecuteCMDCommand_FailingCommand_KeepsErrorAndExitCode()
        {
            // The chain writes "partial" to stdout and "broken" to stderr before exiting with 3; a
            // non-zero exit gives -1, with a message that starts with the stderr text.
            ExecuteCMDResponse response = CommandExecutionHelper.ExecuteCMDCommand("echo partial && echo broken >&2 && exit 3");

            Assert.Equal(-1, response.ResponseCode);
            Assert.Equal("partial", response.Output.Trim());
            Assert.Equal("broken", response.Error.Trim());
            Assert.Equal(3, response.ExitCode);
            Assert.StartsWith("Execute CMD Command failed. Exception: broken", response.ResponseMessage);
        }

        /// <summary>
        /// xUnit applies Timeout only to async tests, so the work runs in Task.Run. A hang from
        /// output not drained while the process runs fails the test instead of blocking the run.
        /// </summary>
        [Fact(Timeout = 30000)]
        public async Task ExecuteCMDCommand_LargeOutput_ReturnsAllOfIt()
        {
            // The format pads 0 to a width of 200000 digits, so exactly 200000 characters are
            // expected.
            ExecuteCMDResponse response = await Task.Run(() => CommandExecutionHelper.ExecuteCMDCommand("printf %0200000d 0"));

            Assert.Equal(0, response.ResponseCode);
            Assert.Equal(200000, response.Output.Length);
        }
    }
}
