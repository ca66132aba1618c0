// Stand-in of the model service container, the host that starts a model program and
// serves it through ModelServiceContext's TCP protocol. It does the host's part and no more:
// it lays out the program's package, starts it under Mono, answers each message, serves
// the inputs named on its command line and prints what the model responds and posts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace Stubs
{
    public class ModelServiceContainer
    {
        // a folder whose path holds a space, as a container installed on Windows may have
        public readonly string WorkDirectory = Path.Combine(Path.GetTempPath(), "model service", Guid.NewGuid().ToString("N"));
        public readonly string InstanceDirectory;
        public readonly string MappingLibraryDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MappingLibrary");
        public readonly string MappingMethodDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MappingMethod");

        private readonly IDictionary<string, string> mInputs;
        private readonly TextWriter mOut;
        private readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);

        /// <param name="inputs">event name -> "MIME:path", e.g. stars_dbf -> "RAW|FILE:/data/JS.dbf"</param>
        /// <param name="output">where responses, posts and the model's own output are printed</param>
        public ModelServiceContainer(IDictionary<string, string> inputs, TextWriter output)
        {
            mInputs = inputs;
            mOut = TextWriter.Synchronized(output);
            InstanceDirectory = Path.Combine(WorkDirectory, "instance");
            Directory.CreateDirectory(InstanceDirectory);
            mListener.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)mListener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Starts the model program from its package and serves it; returns when its process ends.
        /// The package holds the program's build output as bin/ and its Assembly folder beside it, where it has one.
        /// </summary>
        public int Run(string programFile)
        {
            string buildDir = Path.GetDirectoryName(Path.GetFullPath(programFile));
            string package = Path.Combine(WorkDirectory, "package");
            copyDirectory(buildDir, Path.Combine(package, "bin"));
            string assembly = Path.Combine(Path.GetDirectoryName(buildDir), "Assembly");
            if (Directory.Exists(assembly))
                copyDirectory(assembly, Path.Combine(package, "Assembly"));

            string winRar = Path.Combine(package, "bin", "lib", "winrar", "WinRAR.exe");
            if (File.Exists(winRar))
                registerAppPath(winRar);

            string program = Path.Combine(package, "bin", Path.GetFileName(programFile));
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + program + "\" 127.0.0.1 " + Port + " " + Guid.NewGuid());
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["PATH"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cmd") + Path.PathSeparator + info.EnvironmentVariables["PATH"];
            using (Process model = Process.Start(info))
            {
                model.OutputDataReceived += (sender, e) => { if (e.Data != null) mOut.WriteLine(e.Data); };
                model.ErrorDataReceived += (sender, e) => { if (e.Data != null) mOut.WriteLine(e.Data); };
                model.BeginOutputReadLine();
                model.BeginErrorReadLine();
                new Thread(Serve) { IsBackground = true }.Start();
                model.WaitForExit();
                mListener.Stop();
                return model.ExitCode;
            }
        }

        /// <summary>
        /// Accepts the model's connection and answers each of its '\0'-ended messages until it closes.
        /// </summary>
        public void Serve()
        {
            try
            {
                using (TcpClient client = mListener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    List<byte> message = new List<byte>();
                    int b;
                    while ((b = stream.ReadByte()) != -1)
                    {
                        if (b != 0)
                        {
                            message.Add((byte)b);
                            continue;
                        }
                        byte[] reply = Encoding.Default.GetBytes(answer(Encoding.Default.GetString(message.ToArray())));
                        message.Clear();
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception)
            {
                // the model ended its process, or the container stopped listening
            }
        }

        private string answer(string message)
        {
            int p = message.IndexOf('}');
            string verb = message.Substring(1, p - 1);
            string text = message.Substring(message.IndexOf('&') + 1);
            string[] fields = message.Substring(p + 1).Split(new char[] { '&' }, 4);
            switch (verb)
            {
                case "init":
                    return "{Initialized}[" + MappingLibraryDirectory + "][" + InstanceDirectory + "]";
                case "onEnterState":
                    return "{Enter State Notified}";
                case "onFireEvent":
                    return "{Fire Event Notified}";
                case "onRequestData":
                    return "{Request Data Notified}" + requestData(fields[2]);
                case "onResponseData":
                    Match m = Regex.Match(fields[3], @"^\d*\[(\w+)\](?:\[(\w+\|\w+)\])?(.*)$", RegexOptions.Singleline);
                    string mime = m.Groups[2].Value;
                    string body = mime.EndsWith("FILE") ? m.Groups[3].Value.Replace('\\', '/') : m.Groups[3].Value;
                    mOut.WriteLine("response\t" + fields[1] + "\t" + fields[2] + "\t" + m.Groups[1].Value + "\t" + mime + "\t" + body);
                    return "{Response Data Received}";
                case "onPostErrorInfo":
                    mOut.WriteLine("error\t" + text);
                    return "{Post Error Info Notified}";
                case "onPostWarningInfo":
                    mOut.WriteLine("warning\t" + text);
                    return "{Post Warning Info Notified}";
                case "onPostMessageInfo":
                    mOut.WriteLine("message\t" + text);
                    return "{Post Message Info Notified}";
                case "onLeaveState":
                    return "{Leave State Notified}";
                case "onFinalize":
                    return "{Finalize Notified}";
                case "onGetModelAssembly":
                    return "{GetModelAssembly Notified}" + MappingMethodDirectory;
            }
            return "{Unknown Message}";
        }

        // [OK][MIME]<body>: a FILE input's path, a STREAM input's content; [ERROR] for an event with no input
        private string requestData(string eventName)
        {
            string input;
            if (!mInputs.TryGetValue(eventName, out input))
                return "[ERROR]";
            int p = input.IndexOf(':');
            string mime = input.Substring(0, p);
            string path = input.Substring(p + 1);
            return "[OK][" + mime + "]" + (mime.EndsWith("STREAM") ? File.ReadAllText(path) : Path.GetFullPath(path));
        }

        // Mono keeps the registry's LocalMachine in the folder MONO_REGISTRY_PATH names: the model reads this process's
        private static void registerAppPath(string winRar)
        {
            lock (typeof(ModelServiceContainer))
            {
                if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
                    Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "msc-registry-" + Process.GetCurrentProcess().Id));
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe"))
                    key.SetValue("", winRar);
            }
        }

        private static void copyDirectory(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                copyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: mono ModelServiceContainer.exe <model program .exe> [<event>=<MIME>:<path> ...]");
                return 1;
            }
            Dictionary<string, string> inputs = new Dictionary<string, string>();
            for (int i = 1; i < args.Length; i++)
            {
                int p = args[i].IndexOf('=');
                inputs[args[i].Substring(0, p)] = args[i].Substring(p + 1);
            }
            return new ModelServiceContainer(inputs, Console.Out).Run(args[0]);
        }
    }
}
