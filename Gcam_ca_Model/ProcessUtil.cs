/*
 * Starts external programs and cmd.exe command lines as child processes and waits for them to end;
 * the model run and the archive helpers call it. Each method builds its own Process and redirects
 * some standard streams. Where both output and error are captured, error is read in the background
 * while output is read to its end, so neither pipe can fill and stall the child. Commands sent to
 * cmd.exe through standard input are followed by exit, so the shell ends and its streams reach
 * end-of-file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Gcam_ca_Model
{
    class ProcessUtil
    {
        /// <summary>
        /// 获取进程信息。该方法要求执行进程无交互式输入，且执行进程后 直接返回（非cmd模式启动进程）
        /// </summary>
        /// <param name="ProcessPath"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string[] Cmd_RunProcess(string ProcessPath, string args)
        {
            string[] results = new string[2];

            Process process = CreateCmdProcess(ProcessPath, args);
            // Closing input at once gives the child end-of-input, so a program that tries to read
            // an answer gets nothing instead of waiting forever.
            process.StandardInput.Close();
            // Index 0 receives standard output and index 1 standard error. Error is drained
            // asynchronously while output is read here, because reading one stream to its end
            // first could block if the child filled the other pipe.
            Task<string> error = process.StandardError.ReadToEndAsync();
            results[0] = process.StandardOutput.ReadToEnd();
            results[1] = error.Result;

            process.Close();

            return results;
        }

        /// <summary>
        /// 创建标准输出流的cmd进程
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static Process CreateCmdProcess(string cmd, string args)
        {
            // Runs the file directly rather than through the shell, which stream redirection
            // requires. All three streams are redirected, so callers must close or write standard
            // input and must drain both output streams.
            ProcessStartInfo info = new ProcessStartInfo(cmd);
            info.Arguments = args;
            info.CreateNoWindow = false;
            info.UseShellExecute = false;

            //程序出错时显示的文本 也应该获得
            info.RedirectStandardError = true;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;

            info.StandardErrorEncoding = Encoding.UTF8;
            info.StandardOutputEncoding = Encoding.UTF8;

            return Process.Start(info);

        }

        /// <summary>
        /// Runs one command line inside cmd.exe, echoes output and error to the console, and
        /// returns only the error text. An empty result means nothing was written to standard
        /// error, not that the command succeeded.
        /// </summary>
        public static string executeCmd(string cmd)
        {
            try
            {
                Process p = new Process();
                //设置要启动的应用程序
                p.StartInfo.FileName = "cmd.exe";
                //是否使用操作系统shell启动  
                p.StartInfo.UseShellExecute = false;
                // 接受来自调用程序的输入信息  
                p.StartInfo.RedirectStandardInput = true;

                //输出信息  
                p.StartInfo.RedirectStandardOutput = true;

                // 输出错误  
                p.StartInfo.RedirectStandardError = true;

                p.StartInfo.CreateNoWindow = false;
                //启动程序  
                p.Start();

                // 向cmd窗口发送输入信息  
                p.StandardInput.WriteLine(cmd);
                // Turning AutoFlush on also pushes the buffered command line. Without the exit
                // that follows, the shell would wait for more input and ReadToEnd below would
                // never return.
                p.StandardInput.AutoFlush = true;
                p.StandardInput.WriteLine("exit");
                // 获取cmd窗口的输出信息, 错误信息同时读取, 以免其管道写满
                Task<string> errorRead = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                Console.WriteLine(output);

                //获取错误信息
                string error = errorRead.Result;
                Console.WriteLine(error);

                p.WaitForExit();//等待程序执行完退出进程  
                p.Close();

                return error;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Follows the same pattern as executeCmd, but with no window and both outputs discarded,
        /// and returns once the shell has run the command and exited. An explicit Flush is used
        /// because AutoFlush stays off in this overload.
        /// </summary>
        public static void Cmd_RunCmd(string cmd)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();

            p.StartInfo.FileName = "cmd.exe";

            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            p.StandardInput.WriteLine(cmd);
            p.StandardInput.WriteLine("exit");
            p.StandardInput.Flush();

            Task<string> error = p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEnd();

            error.Wait();

            p.WaitForExit();

            p.Close();
        }

        /// <summary>
        /// Launches the command through start so the shell can exit right away. The method
        /// therefore returns when the shell ends, not when the started program ends.
        /// </summary>
        public static void Cmd_RunCmd(string cwd, string cmd)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();

            p.StartInfo.FileName = "cmd.exe";

            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // A null or empty cwd skips the directory change; cd /d also switches the drive, which
            // plain cd would not.
            if (!(cwd == null || (cwd == "")))
            {
                p.StandardInput.WriteLine("cd /d \"" + cwd + "\"");
                p.StandardInput.AutoFlush = true;
            }

            p.StandardInput.WriteLine("start " + cmd + "&exit");
            p.StandardInput.AutoFlush = true;

            p.StandardInput.WriteLine("exit");

            p.StandardOutput.ReadToEnd();

            p.StandardError.ReadToEnd();

            p.WaitForExit();

            p.Close();
        }

        /// <summary>
        /// Runs cwd\processName directly, without cmd.exe, and sends manyCmd as its first input
        /// line. Empty lines then follow about every 100 ms until the program exits, so any prompt
        /// waiting for Enter is answered. Output is not redirected and goes to the caller's
        /// console.
        /// </summary>
        public static void Cmd_RunCmd_Many(string cwd, string processName, string manyCmd)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();

            p.StartInfo.WorkingDirectory = cwd;

            p.StartInfo.FileName = cwd + @"\" + processName;

            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;

            p.Start();

            p.StandardInput.WriteLine(manyCmd);
            p.StandardInput.AutoFlush = true;

            while (!p.HasExited)
            {
                try
                {
                    p.StandardInput.WriteLine();
                }
                catch (IOException)
                {
                    // 进程已在检查与写入之间退出
                }
                p.StandardInput.AutoFlush = true;
                p.WaitForExit(100);
            }

            p.WaitForExit();

            p.Close();
        }

        /// <summary>
        /// Runs a jar through java inside cmd.exe. Flag 0 passes -w with fileIn after -u and
        /// fileOut after -f. Flag 1 passes -r and swaps the roles, putting fileIn after -f and
        /// fileOut after -u. Any other flag only tells the shell to exit, closes the handle and
        /// returns without waiting.
        /// </summary>
        public static void Cmd_RunCmd_Jar(string cwd, string cmd, string fileIn, string fileOut, int flag)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();

            p.StartInfo.FileName = "cmd.exe";

            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            if (!(cwd == null || (cwd == "")))
            {
                p.StandardInput.WriteLine("cd /d \"" + cwd + "\"");
                p.StandardInput.AutoFlush = true;
            }
            if (flag == 0)
            {
                p.StandardInput.WriteLine("java -jar \"" + cmd + "\" -w -u \"" + fileIn + "\" -f \"" + fileOut + "\"");
            }
            else if (flag == 1)
            {
                p.StandardInput.WriteLine("java -jar \"" + cmd + "\" -r -f \"" + fileIn + "\" -u \"" + fileOut + "\"");
            }
            else
            {
                p.StandardInput.WriteLine("exit");
                p.Close();
                return;
            }

            p.StandardInput.AutoFlush = true;

            p.StandardInput.WriteLine("exit");

            Task<string> error = p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEnd();

            error.Wait();

            p.WaitForExit();

            p.Close();
        }
    }
}
