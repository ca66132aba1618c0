using System.Runtime.CompilerServices;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The models' process helpers on commands that write more to stdout and stderr than a pipe holds,
    /// or read their stdin first; the cmd.exe stand-in runs what they give cmd.exe.
    /// </summary>
    public class ProcessUtilTests
    {
        /// <summary>
        /// Each stream gets more than a pipe holds, so a helper that reads one stream to its end
        /// before draining the other leaves the child blocked on a write, and it never ends.
        /// </summary>
        private const string Writes = "sys.stdout.write('o' * 200000); sys.stderr.write('e' * 200000)";
        private const string Command = "python3 -c \"import sys; " + Writes + "\"";
        /// <summary>
        /// The child reads stdin to its end before writing anything, so the helper has to close or
        /// feed stdin, or the run hangs before any output.
        /// </summary>
        private const string ReadsStdinFirst = "-c \"import sys; sys.stdin.read(); " + Writes + "\"";
        private static readonly string[] Written = { new string('o', 200000), new string('e', 200000) };

        public ProcessUtilTests()
        {
            // Runs ContainerRun's static constructor before any test calls into it.
            RuntimeHelpers.RunClassConstructor(typeof(ContainerRun).TypeHandle);
        }

        [Fact]
        public void GcamcaCommandsEndAndGiveWhatTheyWrote()
        {
            Assert.Equal(Written, ContainerRun.Within(() => Gcam_ca_Model.ProcessUtil.Cmd_RunProcess("python3", ReadsStdinFirst)));
            // executeCmd is expected to give back only what went to stderr.
            Assert.Equal(Written[1], ContainerRun.Within(() => Gcam_ca_Model.ProcessUtil.executeCmd(Command)));
            Assert.True(ContainerRun.Within(() => { Gcam_ca_Model.ProcessUtil.Cmd_RunCmd(Command); return true; }));
        }

        [Fact]
        public void StarsCommandsEndAndGiveWhatTheyWrote()
        {
            Assert.Equal(Written, ContainerRun.Within(() => start_step.ProcessUtil.Cmd_RunProcess("python3", ReadsStdinFirst)));
            Assert.True(ContainerRun.Within(() => { start_step.ProcessUtil.Cmd_RunCmd(Command); return true; }));
        }
    }
}
