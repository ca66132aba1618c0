using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Stubs;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs a model program, or serves this process, through the container stand-in and reads what it printed.
    /// </summary>
    public class ContainerRun
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly ModelServiceContainer Container;
        public readonly string InputDirectory = Path.Combine(Path.GetTempPath(), "input-" + Guid.NewGuid().ToString("N"));

        static ContainerRun()
        {
            // this process plays the model in the SDK tests: its mapping commands run through the cmd.exe stand-in
            Environment.SetEnvironmentVariable("PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cmd") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public ContainerRun(Dictionary<string, string> inputs)
        {
            Directory.CreateDirectory(InputDirectory);
            Container = new ModelServiceContainer(inputs, Output);
        }

        public string Input(string name)
        {
            return Path.Combine(InputDirectory, name);
        }

        public void Run(string program)
        {
            // The program name must match the key of an AssemblyMetadataAttribute on the test
            // assembly, and that attribute's value is the program file's path. First throws when
            // no attribute has the key.
            string file = typeof(ContainerRun).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == program).Value;
            Container.Run(file);
        }

        /// <summary>the call's result, failing when it doesn't return in 30 s</summary>
        public static T Within<T>(Func<T> call)
        {
            // The call runs on a pool thread. When the 30 s wait runs out, the assertion fails but
            // the call keeps running, and Result rethrows the call's own exception wrapped in an
            // AggregateException.
            Task<T> task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(30)), "the call did not return");
            return task.Result;
        }

        /// <summary>each response printed: state, event, flag, MIME, body</summary>
        public List<string[]> Responses()
        {
            // The container prints one tab-separated line per response. Skip(1) drops the
            // "response" tag, so index 0 is the state and index 4 the body. TrimEnd('\r') copes
            // with either line ending.
            return Output.ToString().Split('\n').Where(l => l.StartsWith("response\t")).Select(l => l.TrimEnd('\r').Split('\t').Skip(1).ToArray()).ToList();
        }
    }
}
