/*
 * Packs and unpacks archives by running an external archiver executable. zipFiles and unZipFile
 * take it from lib\winrar under the program's base directory and run it through cmd.exe with
 * ProcessUtil.Cmd_RunCmd. CompressRar and UnCompressRar read its install path from the registry
 * and start it directly, returning without action when it is not registered. Missing inputs are
 * reported on the console and signalled by a false return.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace Gcam_ca_Model
{
    class ZipUtil
    {
        /// <summary>
        /// Archives the existing directory MainFilePath as a ZIP at ZipFilePath, recursing into
        /// subfolders. It then deletes configure.udxcfg from the directory's parent; File.Delete
        /// raises no error when that file is absent. True only means the archiver was run.
        /// </summary>
        public static bool zipFiles(string MainFilePath, string ZipFilePath)
        {
            if (!Directory.Exists(MainFilePath))
            {
                Console.WriteLine(MainFilePath + " does not exist.");
                return false;
            }
            string projectPath = AppDomain.CurrentDomain.BaseDirectory;
            string WinRARPath = projectPath + @"\lib\winrar\WinRAR.exe";

            FileInfo file = new FileInfo(MainFilePath);
            // Strips the extension from the name, so a folder data.v1 gives data, which is then
            // matched as data.* among the parent's files.
            string fileName = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
            string parentPath = Directory.GetParent(MainFilePath).FullName;
            string[] morefiles = Directory.GetFiles(parentPath, fileName + ".*");

            string configPath = parentPath + @"\configure.udxcfg";
            string str = "\"" + WinRARPath + "\"" + @" a -ep1 -m3 -r -afzip -ibck " + "\"" + ZipFilePath + "\"" + " " + "\"" + MainFilePath + "\"";
            ProcessUtil.Cmd_RunCmd(str);
            File.Delete(configPath);
            return true;
        }

        /// <summary>
        /// Extracts with full paths, answering yes to overwrite prompts, into DstDirectory, which
        /// is created first if missing. True only means the archive existed and the archiver was
        /// run.
        /// </summary>
        public static bool unZipFile(string ZipFilePath, string DstDirectory)
        {
            if (!File.Exists(ZipFilePath))
            {
                Console.WriteLine(ZipFilePath + " does not exist.");
                return false;
            }
            if (!Directory.Exists(DstDirectory))
            {
                Directory.CreateDirectory(DstDirectory);
            }
            string projectPath = AppDomain.CurrentDomain.BaseDirectory;
            string WinRARPath = projectPath + "lib\\winrar\\WinRAR.exe";
            string str = "\"" + WinRARPath + "\"" + @" x -y -ibck " + "\"" + ZipFilePath + "\"" + " " + "\"" + DstDirectory + "\"";
            ProcessUtil.Cmd_RunCmd(str);
            return true;
        }

        /// <summary>
        /// Writes XML with a UDXZip root holding a FileName element; its count attribute is the
        /// number of files, and it holds one Add child per file with the bare file name. Two paths
        /// give count="2" and two Add elements.
        /// </summary>
        private static bool genConfig(string[] files, string configpath)
        {
            XDocument xdoc = new XDocument();
            XElement xeUDXZip = new XElement("UDXZip");
            XElement xeFileName = new XElement("FileName");
            xeFileName.SetAttributeValue("count", files.Length);
            xeUDXZip.Add(xeFileName);
            foreach (string file in files)
            {
                XElement xeAdd = new XElement("Add");
                xeAdd.SetAttributeValue("value",
                    new FileInfo(file).Name);
                xeFileName.Add(xeAdd);
            }
            xeUDXZip.Save(configpath);
            return true;
        }

        /// <summary>
        /// Reads the default value of the archiver's App Paths key under HKEY_LOCAL_MACHINE.
        /// Returns true only when the key exists and that value is non-empty, and passes the path
        /// out through winRarPath.
        /// </summary>
        public static bool ExistsRar(out string winRarPath)
        {
            winRarPath = string.Empty;
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe");
            if (regKey == null)
                return false;

            winRarPath = regKey.GetValue("").ToString();
            regKey.Close();
            return !string.IsNullOrEmpty(winRarPath);
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="folderPath">文件夹路径</param>
        /// <param name="rarPath"></param>
        /// <param name="rarName"></param>
        public static void CompressRar(string folderPath, string rarPath, string rarName)
        {
            try
            {
                string winRarPath = null;
                if (!ExistsRar(out winRarPath))
                    return;

                if (!Directory.Exists(rarPath))
                {
                    Directory.CreateDirectory(rarPath);
                }

                // Stores files without compression (-m0) in ZIP format. rarName is a relative
                // name, so the archive is created in rarPath, which is set as the working
                // directory below.
                string arguments = string.Format("a -afzip -m0 -ep1 -r \"{0}\" \"{1}\"", rarName, folderPath);
                Process p;
                p = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = winRarPath,
                        Arguments = arguments,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden,//不显示窗口
                        WorkingDirectory = rarPath.TrimEnd('\\'),
                        CreateNoWindow = false
                    }
                };

                p.Start();
                p.WaitForExit();
                p.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 解压rar文件
        /// rar格式压缩
        /// </summary>
        /// <param name="rarData">解压缩文件路径</param>
        /// <param name="unRarPath">解压缩后文件路径</param>
        /// <returns>解压缩文件路径</returns>
        public static string UnCompressRar(string rarData, string unRarPath)
        {
            // The archive is named by its bare file name because its own folder becomes the
            // archiver's working directory.
            string fileName = Path.GetFileName(rarData);
            string rarPath = Path.GetDirectoryName(rarData);
            try
            {
                string winRarPath = null;
                if (!ExistsRar(out winRarPath))
                    return "";

                if (!Directory.Exists(unRarPath))
                {
                    Directory.CreateDirectory(unRarPath);
                }

                // 解压目标须以路径分隔符结尾, 否则被当作文件名
                string arguments = "x \"" + fileName + "\" \"" + unRarPath.TrimEnd('\\') + Path.DirectorySeparatorChar + "\" -y";
                Process p;
                p = new Process { StartInfo = new ProcessStartInfo { FileName = winRarPath, Arguments = arguments, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden, WorkingDirectory = rarPath, CreateNoWindow = false } };
                p.Start();
                p.WaitForExit();
                p.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Returns the target folder whatever the archiver's exit code, or an empty string when
            // no archiver is registered.
            return unRarPath;
        }
    }

}
