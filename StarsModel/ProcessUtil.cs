/*
 * Launches external programs as child processes and talks to them through redirected standard
 * streams. Each helper builds its own Process, writes commands or data to its input, drains its
 * output so the child cannot stall on a full pipe, then waits and closes it. Some helpers go
 * through cmd.exe, either as /c arguments or as lines typed into a shell ending with exit, while
 * others start an executable directly and answer its input prompts.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace start_step
{
    class ProcessUtil
    {
          
        #region 调用cmd命令执行程序
        //第二种调用CMD命令和CMD返回结果的写法
        public static string[] Cmd_RunProcess(string ProcessPath,string args)
                    {
                         //定义一个字符串数组，用来存储返回的结果
                         string[] results = new string[2];
                        //创建进程并启动CMD命令的执行
                        Process p = CreateCmdProcess(ProcessPath, args);//ProcessPath==cmd
                        //进程无输入可读; 同时获得进程的 标准输出  和 标准错误, 以免一方管道写满
                          p.StandardInput.Close();
                          // Standard error is read in the background while standard output is read
                          // to its end here; results[0] holds output, results[1] holds error, and
                          // error.Result blocks until the error stream also closes.
                          Task<string> error = p.StandardError.ReadToEndAsync();
                          results[0] = p.StandardOutput.ReadToEnd();
                          results[1] = error.Result;
                          p.Close();
                          return results;
                     }

        //创建进程，并返回进程Process 
        public static Process CreateCmdProcess(string cmd, string args)
        {
            //创建相应进程的启动信息，
            ProcessStartInfo processStartInfo = new ProcessStartInfo(cmd);
            //参数为输入的 命令行。  系统可以识别 cmd
            //cmd是我们传入的一个程序的路径，更多的是一些bat文件。

            processStartInfo.Arguments = args;

            //是否不创建命令窗口
            processStartInfo.CreateNoWindow = false;
            //是否使用操作系统shell启动
            processStartInfo.UseShellExecute = false;

            // Redirecting the streams requires UseShellExecute false as set above; the caller owns
            // the returned process and must read or close its streams.
            processStartInfo.RedirectStandardError = true;
            //接受来自调用程序的输入信息
            processStartInfo.RedirectStandardInput = true;
            //由调用程序获取输出信息
            processStartInfo.RedirectStandardOutput = true;


            //设置使用的字符集编码
            processStartInfo.StandardErrorEncoding = Encoding.UTF8;
            processStartInfo.StandardOutputEncoding = Encoding.UTF8;
            //执行cmd命令，使用Process类，
            //创建执行的进程，(内部是用户运行exe的，因为执行cmd命令相当于在命令行调用系统自带的exe程序)
            return Process.Start(processStartInfo);
        }
        #endregion

        public static void Cmd_RunCmd(string cmd)
                    {
                            Process p = new Process();
                            p.StartInfo.FileName = "cmd.exe";
                            p.StartInfo.UseShellExecute = false;
                             p.StartInfo.RedirectStandardInput = true;
                             p.StartInfo.RedirectStandardOutput = true;
                            p.StartInfo.RedirectStandardError = true;
                           p.StartInfo.CreateNoWindow = true;
                        // /c makes cmd run the single command and exit, so reading output to its
                        // end also marks completion; the text read is discarded.
                        p.StartInfo.Arguments = "/c " + cmd;
                        p.Start();
                        Task<string> error = p.StandardError.ReadToEndAsync();
                        p.StandardOutput.ReadToEnd();
                        error.Wait();
                        p.WaitForExit();
                        p.Close();
                     }

        public static void Cmd_RunCmd(string cwd, string cmd)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // A null or empty cwd leaves the shell in its starting directory; cd /d also switches
            // drive.
            if (cwd != null && cwd != "")
            {
                p.StandardInput.WriteLine("cd /d \"" + cwd + "\"");
                p.StandardInput.AutoFlush = true;
            }
            // start launches the command in its own process and &exit closes this shell, so the
            // method returns without waiting for the started program.
            p.StandardInput.WriteLine("start " + cmd + "&exit");
            p.StandardInput.AutoFlush = true;
            p.StandardOutput.ReadToEnd();
            p.StandardError.ReadToEnd();
            p.WaitForExit();
            p.Close();
        }

        public static void Cmd_RunCmd_Many(string cwd,string processName, string manyCmd)
        {
            Process p = new Process();
            p.StartInfo.WorkingDirectory = cwd;
            // processName is resolved relative to cwd with a backslash between them, for example
            // cwd C:\m and x.exe give C:\m\x.exe.
            p.StartInfo.FileName = cwd+@"\"+processName;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput=true;
            p.Start();
            p.StandardInput.WriteLine(manyCmd);
            p.StandardInput.AutoFlush = true;
            // Until the program exits, a blank line is written about every 100 ms so any wait for
            // an Enter press is answered.
            while (!p.HasExited)
            {
                // The program can exit between the HasExited check and the write, closing the
                // pipe; the IOException is swallowed and the loop ends at its next check.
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

        public static void start(string cwd, string processName, string data1,string data2,string data3,string data4,string data5)
        {
            Process p = new Process();
            p.StartInfo.WorkingDirectory = cwd;
            // cwd and processName are joined with no separator, so cwd must already end with one.
            p.StartInfo.FileName = cwd + processName;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.Start();
            // The five values go out as five lines in this order, one per input the program reads;
            // setting AutoFlush to true afterwards flushes the buffered lines before the wait.
            p.StandardInput.WriteLine(data1);
            p.StandardInput.WriteLine(data2);
            p.StandardInput.WriteLine(data3);
            p.StandardInput.WriteLine(data4);
            p.StandardInput.WriteLine(data5);
            p.StandardInput.AutoFlush = true;
            p.WaitForExit();
            p.Close();
        }

        public static void Cmd_RunCmd_Jar(string cwd, string cmd,string fileIn,string fileOut,int flag)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            if (cwd != null && cwd != "")
            {
                p.StandardInput.WriteLine("cd /d \"" + cwd + "\"");
                p.StandardInput.AutoFlush = true;
            }

            // flag 0 puts fileIn after -u and fileOut after -f; flag 1 swaps the switches, fileIn
            // after -f and fileOut after -u; any other flag runs nothing. Every path is quoted so
            // spaces survive.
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
                // The shell is told to exit and the process is closed without reading its streams
                // or waiting.
                p.StandardInput.WriteLine("exit");
                p.Close();
                return;
            }
           
            p.StandardInput.AutoFlush = true;
            // exit ends the shell once the java command finishes, which lets both output streams
            // reach their end.
            p.StandardInput.WriteLine("exit");
            Task<string> error = p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEnd();
            error.Wait();
            p.WaitForExit();
            p.Close();
        }
    }
}
