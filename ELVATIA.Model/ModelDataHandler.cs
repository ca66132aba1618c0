/*
 * Moves model data between the integration service's request and response payloads and files or
 * in-memory UDX datasets. connectDataMappingMethod fills in the executable and zip-tool folders
 * that the process-launching branches of conductUDXMapping and conductFileMapping need, so it must
 * run first. Incoming data goes through conductUDXMapping, which runs a mapping executable, unzips
 * an archive or points at a raw file. Outgoing data goes through conductFileMapping or the simple
 * UDX builders. File mappings record their output path in shared fields, getRealResultSaveName
 * reads that path back and empties it if the file is gone, and the doRequestEvent and
 * doResponseData methods sequence events, requests, mapping and responses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Xml;
using ELVATIA.Data;

namespace ELVATIA.Model
{
    /// <summary>
    /// Each file-producing method rewrites mSavePath, mSaveName and mReturnFileFullName, so these
    /// fields describe only the most recent mapping. Interleaved mappings on one instance overwrite
    /// each other's result, and getRealResultSaveName and the doResponseData methods read whatever
    /// the last call left there.
    /// </summary>
    public class ModelDataHandler
    {
        //! 模块可执行文件的目录名
        private string mExecutionPath;
        //! 压缩/解压工具可执行文件的目录
        private string mZipExecutionPath;
        //! 模块可执行文件的文件名
        private string mExecutionName;
        //! 结果文件的存放路径名
        private string mSavePath;
        //! 结果文件的存放文件名
        private string mSaveName;
        //! 最终生成的文件名全路径
        private string mReturnFileFullName;
        //! 模块服务上下文对象
        private ModelServiceContext mModelServiceContext;

        /// <summary>
        /// The context must be non-null, because the constructor calls into it at once to register
        /// a debug script path derived from the running process name.
        /// </summary>
        public ModelDataHandler(ModelServiceContext pContext)
        {
            mModelServiceContext = pContext;

            // configure instance debug scrpit
            string strProcName = Process.GetCurrentProcess().ProcessName;
            // Trims the name in at most two steps. It first drops everything from the last dot on,
            // then, if a dot remains, drops everything up to and including that dot. For example
            // "A.B.Host" becomes "A.B" and then "B", "X.Y" becomes "X", and a name without dots is
            // kept whole.
            if (strProcName.Contains("."))
            {
                strProcName = strProcName.Substring(0, strProcName.LastIndexOf('.'));
                if (strProcName.Contains("."))
                {
                    strProcName = strProcName.Substring(strProcName.LastIndexOf('.') + 1);
                }
            }
            
            // The folder is the process's current working directory at construction time, not the
            // executable's folder, so the same program started from elsewhere looks for its script
            // elsewhere. For a trimmed name "B" the path ends in "\B_Debug.xml".
            mModelServiceContext.setModelInstanceDebugScript(Directory.GetCurrentDirectory() + "\\" + strProcName + "_Debug.xml");
        }

        /// <summary>
        /// 连接映射方法
        /// </summary>
        /// <param name="pExecutionName">方法名称</param>
        public void connectDataMappingMethod(string pExecutionName)
        {
            // Must be called before a mapping, so that the XML and ZIP branches of
            // conductUDXMapping and conductFileMapping have an executable name and folders to
            // build command lines from. The name is stored as given and later tested with Contains
            // to choose default suffixes.
            mExecutionName = pExecutionName;
            mZipExecutionPath = mModelServiceContext.getMappingLibraryDirectory();
            // Adds a trailing backslash so that a later concatenation such as mZipExecutionPath +
            // "miniunz.exe" forms a path; "C:\lib" becomes "C:\lib\". For an empty string
            // LastIndexOf returns -1, which equals Length - 1, so the string stays empty and the
            // commands name the executables without a folder.
            if (mZipExecutionPath.LastIndexOf('\\') != (mZipExecutionPath.Length - 1))
            {
                mZipExecutionPath += "\\";
            }
            // The folder comes from the context for the given method name. It is posted as an info
            // message before normalization, so the logged value may lack the trailing backslash.
            mExecutionPath = mModelServiceContext.onGetModelAssembly(pExecutionName);
            mModelServiceContext.onPostMessageInfo(mExecutionPath);
            if (mExecutionPath.LastIndexOf('\\') != (mExecutionPath.Length - 1))
            {
                mExecutionPath += "\\";
            }
            // Clearing the result fields keeps an earlier mapping's path from being reported. The
            // RAW_FILE branch of conductFileMapping appends to mReturnFileFullName and depends on
            // it starting empty.
            mSavePath = "";
            mSaveName = "";
            mReturnFileFullName = "";
        }

        /// <summary>
        /// 配置工作路径
        /// </summary>
        /// <param name="pSavePath">工作路径</param>
        public void configureWorkingDirectory(string pSavePath)
        {
            // Only the empty string selects the model instance directory. A null argument is not
            // equal to "" and goes to the else branch, where LastIndexOf throws. Both branches end
            // the path with a backslash. conductUDXMapping and conductFileMapping overwrite
            // mSavePath with the current data directory, so this setting does not carry into them.
            if (pSavePath == "")
            {
                mSavePath = mModelServiceContext.getModelInstanceDirectory();
                if (mSavePath.LastIndexOf('\\') != (mSavePath.Length - 1))
                {
                    mSavePath += "\\";
                }
                return;
            }
            else
            {
                mSavePath = pSavePath;
                if (mSavePath.LastIndexOf('\\') != (mSavePath.Length - 1))
                {
                    mSavePath += "\\";
                }
            }
        }

        /// <summary>
        /// 执行UDX映射操作
        /// </summary>
        /// <param name="pResultSaveName">结果文件名</param>
        /// <returns>是否执行成功</returns>
        public bool conductUDXMapping(string pResultSaveName)
        {
            // Reads the request flag and MIME, so this method maps incoming data. When the request
            // flag is not OK, all three result fields are cleared and nothing runs.
            if (mModelServiceContext.getRequestDataFlag() != ERequestResponseDataFlag.ERDF_OK)
            {
                mSavePath = "";
                mSaveName = "";
                mReturnFileFullName = "";
                return false;
            }

            // The data directory string is joined directly to file names below with no separator
            // added, so it is used exactly as the context returns it.
            mSavePath = mModelServiceContext.getCurrentDataDirectory();
            // Trim strips surrounding spaces, so an all-space name becomes "" and is treated as no
            // name given. A null name throws before any branch is reached.
            mSaveName = pResultSaveName.Trim();

            ERequestResponseDataMIME pMIME = mModelServiceContext.getRequestDataMIME();
            // For an XML file request the body is the path of a UDX XML file. It is handed to the
            // mapping executable as input, and the executable writes the mapped result into the
            // data directory.
            if (pMIME == ERequestResponseDataMIME.ERDM_XML_FILE)
            {
                mModelServiceContext.onPostMessageInfo("pMIME: ERDM_XML_FILE");
                string dataBody = mModelServiceContext.getRequestDataBody();
                mModelServiceContext.onPostMessageInfo("dataBody: " + dataBody);
                string cfgFile = dataBody;
                // With no requested name, the result is named after the current event, with a
                // suffix chosen from the executable name. "GDAL" is tested before "OGR", so an
                // executable named "MapGDAL.exe" with event "Out" gives "Out.tif", one containing
                // only "OGR" gives "Out.shp", and any other gives "Out.raw".
                if (mSaveName == "")
                {
                    string cur_event = mModelServiceContext.getCurrentRunningEvent();
                    string suffix = ".raw";
                    if (mExecutionName.Contains("GDAL"))
                    {
                        suffix = ".tif";
                    }
                    else if (mExecutionName.Contains("OGR"))
                    {
                        suffix = ".shp";
                    }
                    mSaveName = cur_event + suffix;
                }
                // 路径加引号, 以容空格
                string cmd = "\"" + mExecutionPath + mExecutionName + "\" -w -u ";
                cmd += "\"" + cfgFile + "\"";
                cmd += " -f ";
                cmd += "\"" + mSavePath + mSaveName + "\"";

                // The process runs with the data directory as its working folder.
                // mReturnFileFullName is set whether or not the process succeeded, and
                // getRealResultSaveName later empties it if no file was produced.
                bool pRes = mModelServiceContext.startANewProcess(cmd, mSavePath);
                mReturnFileFullName = mSavePath + mSaveName;
                return pRes;
            }
            else if (pMIME == ERequestResponseDataMIME.ERDM_ZIP_FILE)
            {
                // For a zip request the body is the archive path. Its contents are extracted into
                // the data directory and described by a configure.udxcfg manifest packed inside
                // it.
                mModelServiceContext.onPostMessageInfo("pMIME: ERDM_ZIP_FILE");
                string zipFile = mModelServiceContext.getRequestDataBody();
                mModelServiceContext.onPostMessageInfo("dataBody: " + zipFile);
                int sepos = zipFile.LastIndexOf('\\');
                string zPath = zipFile.Substring(0, sepos + 1);
                // A missing archive returns false before any process starts. mReturnFileFullName
                // keeps whatever connectDataMappingMethod or an earlier call left in it.
                if (File.Exists(zipFile) == false)
                {
                    return false;
                }
                // The extraction command takes the archive path and, after -d, the destination
                // folder. The success reported by startANewProcess decides whether the method goes
                // on to read the manifest.
                string cmd1 = "\"" + mZipExecutionPath + "miniunz.exe\" -e -o ";
                cmd1 += "\"" + zipFile + "\"";
                cmd1 += " -d ";
                // 以'\'结尾的路径在引号前再加一个'\', 否则该引号会被读作路径的一部分
                cmd1 += "\"" + mSavePath + "\\\"";

                // The full command line is posted as an info message before it runs, which shows
                // the exact quoting passed to the tool.
                mModelServiceContext.onPostMessageInfo(cmd1);
                bool pRes1 = mModelServiceContext.startANewProcess(cmd1, mSavePath);
                if (pRes1 == false)
                {
                    return false;
                }
                // configure.udxcfg is the manifest that the ZIP_FILE branch of conductFileMapping
                // writes and packs into its archives, so an archive made there can be read back
                // here. The manifest is expected among the extracted files in the data directory.
                string cfgFile = mSavePath + "configure.udxcfg";
                // read configure.udxcfg
                if (File.Exists(cfgFile) == false)
                {
                    return false;
                }
                // An unreadable or malformed manifest makes Load throw. The method then returns
                // false and leaves the extracted files in place.
                XmlDocument rxDoc = new XmlDocument();
                try
                {
                    rxDoc.Load(cfgFile);
                }
                catch (Exception e)
                {
                    return false;
                }
                if (rxDoc == null)
                {
                    return false;
                }
                // Expects the layout that conductFileMapping writes: a root element whose first
                // child is FileName, carrying a count attribute and one Add child per file, with
                // each Add holding a bare file name in its value attribute.
                XmlElement cfgEle = rxDoc.DocumentElement;
                XmlElement fileEle = (XmlElement)cfgEle.FirstChild;
                string fileName = "";
                // A missing count makes GetAttribute return an empty string, which Convert.ToInt32
                // rejects with a FormatException that is not caught here. A count of exactly 1
                // takes the single-file path; any other count, including 0, takes the multi-file
                // path.
                int fileCount = Convert.ToInt32(fileEle.GetAttribute("count"));
                if ((fileCount == 1))
                {
                    // non-shapefile case
                    XmlElement unitEle = (XmlElement)fileEle.FirstChild;
                    // The single entry's name is relative to the data directory, which is where
                    // the archive was extracted.
                    fileName = unitEle.GetAttribute("value");
                    // With no requested name, the extracted file is returned under its own name
                    // and nothing is moved.
                    if (mSaveName == "")
                    {
                        mSaveName = fileName;
                        mReturnFileFullName = mSavePath + mSaveName;
                        return true;
                    }
                    else if ((mSaveName != "") && (mSaveName != fileName))
                    {
                        // A requested name with no dot, or one ending in a dot, borrows the
                        // extension of the extracted file, so a requested "result" with an
                        // extracted "dem.tif" becomes "result.tif". A name that already has an
                        // extension keeps it, even if it differs from the extracted one.
                        if ((mSaveName.LastIndexOf('.') == (mSaveName.Length - 1)) || (mSaveName.LastIndexOf('.') < 0))
                        {
                            int dotpos = fileName.LastIndexOf('.');
                            string suffix = dotpos >= 0 ? fileName.Substring(dotpos, fileName.Length - dotpos) : "";
                            mSaveName = mSaveName + suffix;
                        }

                        // 执行删除和移动获取的raw文件的操作
                        string filefrom = mSavePath + fileName;
                        string fileto = mSavePath + mSaveName;
                        FileInfo finfo = new FileInfo(filefrom);
                        try
                        {
                            // FileInfo.MoveTo throws when the target already exists or the source
                            // is missing. In that case the extracted name is kept as the result
                            // and false is returned, so getRealResultSaveName still points at the
                            // extracted file.
                            finfo.MoveTo(fileto);
                        }
                        catch (Exception e)
                        {
                            mSaveName = fileName;
                            mReturnFileFullName = mSavePath + mSaveName;
                            return false;
                        }
                        // A move that raised no error but left no target file is handled the same
                        // way as one that threw.
                        if (File.Exists(fileto) == false)
                        {
                            mSaveName = fileName;
                            mReturnFileFullName = mSavePath + mSaveName;
                            return false;
                        }

                        mReturnFileFullName = mSavePath + mSaveName;
                    }
                    else
                    {
                        // A requested name equal to the extracted name needs no move.
                        mReturnFileFullName = mSavePath + mSaveName;
                    }
                }
                else
                {
                    // With several entries, each one is renamed to the requested base name while
                    // keeping its own extension, so sibling files stay together. A requested
                    // "roads.shp" with entries "a.shp", "a.dbf" and "a.shx" gives "roads.shp",
                    // "roads.dbf" and "roads.shx". The recorded result is the folder plus "roads",
                    // with no extension.
                    if (mSaveName != "")
                    {
                        // 去掉mSaveName的后缀
                        int saveNameDotPos = mSaveName.LastIndexOf('.');
                        // Only a dot after the first character counts as an extension separator,
                        // so ".shp" is kept whole rather than stripped to an empty base name.
                        if (saveNameDotPos > 0 && saveNameDotPos != mSaveName.Length)
                        {
                            mSaveName = mSaveName.Substring(0, saveNameDotPos);
                        }
                        for (int i = 0; i < fileEle.ChildNodes.Count; ++i)
                        {
                            XmlElement unitEle = (XmlElement)fileEle.ChildNodes[i];
                            fileName = unitEle.GetAttribute("value");
                            // 获得后缀
                            int dotpos = fileName.LastIndexOf('.');
                            string suffix = dotpos >= 0 ? fileName.Substring(dotpos, fileName.Length - dotpos) : "";
                            string filefrom = mSavePath + fileName;
                            string fileto = mSavePath + mSaveName + suffix;

                            // 执行删除和移动获取的raw文件的操作
                            FileInfo finfo = new FileInfo(filefrom);
                            // Removing an existing target lets a second run over the same folder
                            // succeed, since MoveTo will not overwrite. The case-insensitive
                            // comparison skips the delete when source and target name the same
                            // file, which would otherwise remove the source itself. File.Delete
                            // does nothing when the target is absent.
                            if (!string.Equals(filefrom, fileto, StringComparison.OrdinalIgnoreCase))
                            {
                                // 再次运行时目标文件已存在
                                File.Delete(fileto);
                            }
                            // Unlike the single-file path, this move has no try/catch around it,
                            // so an IO error propagates out of conductUDXMapping to the caller.
                            finfo.MoveTo(fileto);
                            // If an entry did not arrive at its new name, that entry's original
                            // name becomes mSaveName and the loop stops. Later entries keep their
                            // extracted names.
                            if (File.Exists(fileto) == false)
                            {
                                mSaveName = fileName;
                                break;
                            }
                        }

                        mReturnFileFullName = mSavePath + mSaveName;
                    }
                    else
                    {
                        // 压缩包里有多个文件，又没有指定返回结果的情况
                        // 应该找出所有可能的返回shape文件
                        // 暂时返回第一个名称包含shp、tif或img的文件
                        for (int i = 0; i < fileEle.ChildNodes.Count; ++i)
                        {
                            XmlElement unitEle = (XmlElement)fileEle.ChildNodes[i];
                            fileName = unitEle.GetAttribute("value");
                            // Contains matches the text anywhere in a name, and the loop stops at
                            // the first entry that matches any of the three. Entry order therefore
                            // wins over test order: entries "a.tif" then "a.shp" pick "a.tif". If
                            // nothing matches, mSaveName stays "" and the result path is the
                            // folder itself.
                            if (fileName.Contains("shp"))
                            {
                                mSaveName = fileName;
                                break;
                            }
                            else if (fileName.Contains("tif"))
                            {
                                mSaveName = fileName;
                                break;
                            }
                            else if (fileName.Contains("img"))
                            {
                                mSaveName = fileName;
                                break;
                            }
                        }

                        mReturnFileFullName = mSavePath + mSaveName;
                    }
                }
                return true;
            }
            else if (pMIME == ERequestResponseDataMIME.ERDM_RAW_FILE)
            {
                // For a raw file request the body is a full path, and the file is used in place
                // without copying. The path is split at the last backslash, so mSavePath now
                // points at the file's own folder rather than the data directory. A body with no
                // backslash gives LastIndexOf -1, an empty folder and the whole body as the name.
                string fLongName = mModelServiceContext.getRequestDataBody();
                int sepos1 = fLongName.LastIndexOf('\\');
                string filePath = fLongName.Substring(0, sepos1 + 1);
                string fileName = fLongName.Substring(sepos1 + 1);
                mSavePath = filePath;
                mSaveName = fileName;
                mReturnFileFullName = mSavePath + mSaveName;
                return true;
            }

            // Any other request MIME, such as the two stream types, produces no result.
            mReturnFileFullName = "";
            return false;
        }

        /// <summary>
        /// 执行通用文件映射操作
        /// </summary>
        /// <param name="pResultSaveName">结果文件名</param>
        /// <param name="rawFiles">待映射的文件名集合</param>
        /// <param name="rawFileCount">待映射文件数量</param>
        /// <returns>是否执行成功</returns>
        public bool conductFileMapping(string pResultSaveName, List<string> rawFiles, int rawFileCount)
        {
            // Counterpart of conductUDXMapping for outgoing data. It reads the response flag and
            // MIME, so the caller must set them first, as doResponseData_MappingData does.
            // rawFileCount must not exceed rawFiles.Count, because entries are read by index.
            if (mModelServiceContext.getResponseDataFlag() != ERequestResponseDataFlag.ERDF_OK)
            {
                mSavePath = "";
                mSaveName = "";
                mReturnFileFullName = "";
                return false;
            }

            mSavePath = mModelServiceContext.getCurrentDataDirectory();
            mSaveName = pResultSaveName.Trim();

            ERequestResponseDataMIME pMIME = mModelServiceContext.getResponseDataMIME();
            // This method produces no stream responses. Both stream MIME types return false, with
            // the save fields already set from the arguments.
            if (pMIME == ERequestResponseDataMIME.ERDM_XML_STREAM)
            {
                return false;
            }
            else if (pMIME == ERequestResponseDataMIME.ERDM_ZIP_STREAM)
            {
                return false;
            }
            else if (pMIME == ERequestResponseDataMIME.ERDM_XML_FILE)
            {
                // In the XML file case only the first entry is mapped and any others are ignored.
                // A missing input clears all result fields and returns false.
                string fFullName = rawFiles[0];
                if (!File.Exists(fFullName))
                {
                    mSavePath = "";
                    mSaveName = "";
                    mReturnFileFullName = "";
                    return false;
                }

                // This is the reverse of the request mapping: the raw input follows -f and the UDX
                // XML output follows -u, as in "<folder><exe>" -r -f "<raw file>" -u "<data
                // dir><name>".
                string cmd = "\"" + mExecutionPath + mExecutionName + "\" -r -f ";
                cmd += "\"" + fFullName + "\"";
                cmd += " -u ";
                cmd += "\"" + mSavePath + mSaveName + "\"";

                bool pRes = mModelServiceContext.startANewProcess(cmd, mSavePath);
                // Success needs both a successful process and an output file that exists
                // afterwards. Either failure clears all three result fields.
                if (pRes == true)
                {
                    // 测试生成的文件是否存在
                    if (File.Exists(mSavePath + mSaveName))
                    {
                        mReturnFileFullName = mSavePath + mSaveName;
                        return true;
                    }
                    else
                    {
                        mSavePath = "";
                        mSaveName = "";
                        mReturnFileFullName = "";
                        return false;
                    }
                }
                else
                {
                    mSavePath = "";
                    mSaveName = "";
                    mReturnFileFullName = "";
                    return false;
                }
            }
            else if (pMIME == ERequestResponseDataMIME.ERDM_ZIP_FILE)
            {
                // 创建.cfg文件
                XmlDocument rxDoc = new XmlDocument();
                // Builds the manifest that conductUDXMapping reads back: a UDXZip root, a FileName
                // child carrying count, and one Add per existing input. Each Add holds only the
                // file name, because the reader looks up every entry directly in its extraction
                // folder.
                XmlElement cfgEle = rxDoc.CreateElement("UDXZip");
                rxDoc.AppendChild(cfgEle);
                XmlElement fileEle = rxDoc.CreateElement("FileName");
                cfgEle.AppendChild(fileEle);
                // count records rawFileCount, including inputs skipped below because they do not
                // exist. With 3 inputs of which 1 is missing, the manifest says 3 but lists 2 Add
                // entries. On the reading side, a count of 1 selects the single-file path.
                fileEle.SetAttribute("count", rawFileCount.ToString());

                for (int i = 0; i < rawFileCount; ++i)
                {
                    string fFullName = rawFiles[i];
                    if (File.Exists(fFullName))
                    {
                        XmlElement uniEle = rxDoc.CreateElement("Add");
                        fileEle.AppendChild(uniEle);
                        fFullName = Path.GetFileName(fFullName);
                        uniEle.SetAttribute("value", fFullName);
                    }
                }
                // If none of the inputs exist there is nothing to pack, so the method returns
                // false before writing the manifest.
                if (fileEle.ChildNodes.Count <= 0)
                {
                    mSavePath = "";
                    mSaveName = "";
                    mReturnFileFullName = "";
                    return false;
                }
                string cfgFile = mSavePath + "configure.udxcfg";
                // The manifest goes into the data directory under a fixed name and replaces one
                // left by an earlier call. It is then packed alongside the data files.
                rxDoc.Save(cfgFile);

                bool pRes = false;
                // With more than one input the archive is built by N + 1 processes: one creates it
                // holding only the manifest, then one adds each existing input. Three inputs
                // therefore start four processes.
                if (rawFileCount > 1)
                {
                    // 第一次使用"覆盖"压缩方式
                    // 压缩数据
                    string cmd1 = "\"" + mZipExecutionPath + "minizip.exe\" -o -5 -j ";
                    cmd1 += "\"" + mSavePath + mSaveName + "\"";
                    cmd1 += " \"" + cfgFile + "\"";
                    pRes = mModelServiceContext.startANewProcess(cmd1, mSavePath);

                    // 其它的使用"添加"压缩方式
                    for (int i = 0; i < rawFileCount; ++i)
                    {
                        string cmd = "\"" + mZipExecutionPath + "minizip.exe\" -a -5 -j ";
                        cmd += "\"" + mSavePath + mSaveName + "\"";
                        if (File.Exists(rawFiles[i]))
                        {
                            cmd += " \"" + rawFiles[i] + "\"";
                            pRes = mModelServiceContext.startANewProcess(cmd, mSavePath);
                            // A failed addition clears the result fields and returns at once; the
                            // partly built archive is left on disk.
                            if (pRes == false)
                            {
                                mSavePath = "";
                                mSaveName = "";
                                mReturnFileFullName = "";
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // With a count of 1, a single process creates the archive from the existing
                    // input and the manifest in one command.
                    string cmd = "\"" + mZipExecutionPath + "minizip.exe\" -o -5 -j ";
                    cmd += "\"" + mSavePath + mSaveName + "\"";
                    for (int i = 0; i < rawFileCount; ++i)
                    {
                        if (File.Exists(rawFiles[i]))
                        {
                            cmd += " \"" + rawFiles[i] + "\"";
                        }
                    }
                    cmd += " \"" + cfgFile + "\"";
                    pRes = mModelServiceContext.startANewProcess(cmd, mSavePath);
                }

                // For the multi-input path, pRes reflects the last process that ran.
                if (pRes == false)
                {
                    mSavePath = "";
                    mSaveName = "";
                    mReturnFileFullName = "";
                    return false;
                }
                // The result is the archive path, that is, the data directory plus the requested
                // name, such as "udx_zip_dem.zip".
                mReturnFileFullName = mSavePath + mSaveName;
                return true;
            }
            else if (pMIME == ERequestResponseDataMIME.ERDM_RAW_FILE)
            {
                // Returns the inputs themselves rather than a mapped file. Existing paths are
                // appended to mReturnFileFullName separated by ';', so inputs A, B and C that all
                // exist give "A;B;C". The field is appended to, not reset, so this relies on
                // connectDataMappingMethod having emptied it.
                for (int i = 0; i < rawFileCount; ++i)
                {
                    string fFullName = rawFiles[i];
                    if (File.Exists(fFullName))
                    {
                        mReturnFileFullName += fFullName;
                        if (i != (rawFileCount - 1))
                        {
                            mReturnFileFullName += ";";
                        }
                    }
                }
                // Nothing was appended, which means none of the inputs existed.
                if (mReturnFileFullName == "")
                {
                    // 没有文件返回
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 执行通用文件映射操作
        /// </summary>
        /// <param name="pResultSaveName">结果文件名</param>
        /// <param name="rawFile">待映射的文件名</param>
        /// <returns>是否执行成功</returns>
        public bool conductFileMapping(string pResultSaveName, string rawFile)
        {
            // Wraps one path as a one-element list with count 1, so the XML_FILE, ZIP_FILE and
            // RAW_FILE branches each treat it as a single input.
            List<string> rawFiles = new List<string>();
            rawFiles.Add(rawFile);

            return conductFileMapping(pResultSaveName, rawFiles, 1);
        }

        /// <summary>
        /// 获取真实保存数据的文件名(全路径的)
        /// </summary>
        /// <returns>真实保存的文件名(全路径)</returns>
        public string getRealResultSaveName()
        {
            // 多个原始文件以';'相连
            if (File.Exists(mReturnFileFullName) == false && mReturnFileFullName.Split(';').Any(f => !File.Exists(f)))
            {
                // Empties the result unless the string names an existing file or is a ';'-list
                // whose parts all exist. An existing single path is kept. "A;B" with both files
                // present is kept, even though File.Exists fails on the whole string. "A;B" with B
                // missing is cleared. Because the field itself is cleared, later calls also return
                // "".
                mReturnFileFullName = "";
            }

            return mReturnFileFullName;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中唯一的整数数据
        /// </summary>
        /// <param name="val">整数数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxIntValue(ref int val)
        {
            // Reads the single integer from the request only when the request flag is OK and the
            // MIME is XML_FILE (the body is a file path) or XML_STREAM (the body is the XML text
            // itself). Any other case returns false and leaves val untouched.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        // The value comes from the kernel of child node 0 only. If that kernel is
                        // not an integer kernel, the as-cast yields null, getTypedValue then
                        // throws, and the catch turns this into false.
                        UdxKernelIntValue pData = pSet.getChildNode(0).getKernel() as UdxKernelIntValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelIntValue pData = pSet.getChildNode(0).getKernel() as UdxKernelIntValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            // Every failure, from a missing file to malformed XML or a wrong kernel type, is
            // swallowed by the catch above and ends here. Callers can tell only that no value was
            // read.
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中唯一的实数数据
        /// </summary>
        /// <param name="val">实数数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxRealValue(ref double val)
        {
            // Uses the same checks and fallbacks as tryGetUdxIntValue, but child node 0 must hold
            // a real kernel. An integer kernel there is not converted and gives false.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelRealValue pData = pSet.getChildNode(0).getKernel() as UdxKernelRealValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelRealValue pData = pSet.getChildNode(0).getKernel() as UdxKernelRealValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中唯一的字符串数据
        /// </summary>
        /// <param name="val">字符串数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxStringValue(ref string val)
        {
            // Uses the same checks as tryGetUdxIntValue with a string kernel. Because val is
            // passed by ref, a successful read replaces the caller's string, while a failure
            // leaves it unchanged.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelStringValue pData = pSet.getChildNode(0).getKernel() as UdxKernelStringValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelStringValue pData = pSet.getChildNode(0).getKernel() as UdxKernelStringValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中唯一的二维向量数据
        /// </summary>
        /// <param name="val">二维向量数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxVector2dValue(ref Vector2d val)
        {
            // Uses the same checks as tryGetUdxIntValue with a Vector2d kernel. val is assigned
            // only after getTypedValue returns, so an exception leaves the caller's value
            // unchanged.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector2dValue pData = pSet.getChildNode(0).getKernel() as UdxKernelVector2dValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector2dValue pData = pSet.getChildNode(0).getKernel() as UdxKernelVector2dValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中唯一的三维向量数据
        /// </summary>
        /// <param name="val">三维向量数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxVector3dValue(ref Vector3d val)
        {
            // Same as tryGetUdxVector2dValue, for a Vector3d kernel at child node 0.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector3dValue pData = pSet.getChildNode(0).getKernel() as UdxKernelVector3dValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector3dValue pData = pSet.getChildNode(0).getKernel() as UdxKernelVector3dValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中唯一的四维向量数据
        /// </summary>
        /// <param name="val">四维向量数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxVector4dValue(ref Vector4d val)
        {
            // Same as tryGetUdxVector2dValue, for a Vector4d kernel at child node 0.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector4dValue pData = pSet.getChildNode(0).getKernel() as UdxKernelVector4dValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector4dValue pData = pSet.getChildNode(0).getKernel() as UdxKernelVector4dValue;
                        val = pData.getTypedValue();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中的整形集合数据
        /// </summary>
        /// <param name="val">整形集合数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxIntListValue(ref List<int> val)
        {
            // Appends the integers of child node 0's array kernel to the caller's list without
            // clearing it, so a list already holding 2 items ends with 5 after reading an array of
            // 3. A null list makes Add throw, which is caught and reported as false.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelIntArray pData = pSet.getChildNode(0).getKernel() as UdxKernelIntArray;
                        // If reading an element throws partway through, the values already
                        // appended stay in the list even though false is returned.
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelIntArray pData = pSet.getChildNode(0).getKernel() as UdxKernelIntArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中的实数集合数据
        /// </summary>
        /// <param name="val">实数集合数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxRealListValue(ref List<double> val)
        {
            // Same as tryGetUdxIntListValue for a real array kernel. An integer array kernel at
            // child node 0 fails the as-cast and gives false.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelRealArray pData = pSet.getChildNode(0).getKernel() as UdxKernelRealArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelRealArray pData = pSet.getChildNode(0).getKernel() as UdxKernelRealArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中的字符串集合数据
        /// </summary>
        /// <param name="val">字符串集合数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxStringListValue(ref List<string> val)
        {
            // Same as tryGetUdxIntListValue for a string array kernel, appending to the caller's
            // list.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelStringArray pData = pSet.getChildNode(0).getKernel() as UdxKernelStringArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelStringArray pData = pSet.getChildNode(0).getKernel() as UdxKernelStringArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中的二维向量集合数据
        /// </summary>
        /// <param name="val">二维向量集合数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxVector2dListValue(ref List<Vector2d> val)
        {
            // Same as tryGetUdxIntListValue for a Vector2d array kernel, appending to the caller's
            // list.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector2dArray pData = pSet.getChildNode(0).getKernel() as UdxKernelVector2dArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector2dArray pData = pSet.getChildNode(0).getKernel() as UdxKernelVector2dArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中的三维向量集合数据
        /// </summary>
        /// <param name="val">三维向量集合数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxVector3dListValue(ref List<Vector3d> val)
        {
            // Same as tryGetUdxIntListValue for a Vector3d array kernel, appending to the caller's
            // list.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector3dArray pData = pSet.getChildNode(0).getKernel() as UdxKernelVector3dArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector3dArray pData = pSet.getChildNode(0).getKernel() as UdxKernelVector3dArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集中的四维向量集合数据
        /// </summary>
        /// <param name="val">四维向量集合数据</param>
        /// <returns>是否成功</returns>
        public bool tryGetUdxVector4dListValue(ref List<Vector4d> val)
        {
            // Same as tryGetUdxIntListValue for a Vector4d array kernel, appending to the caller's
            // list.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector4dArray pData = pSet.getChildNode(0).getKernel() as UdxKernelVector4dArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        UdxKernelVector4dArray pData = pSet.getChildNode(0).getKernel() as UdxKernelVector4dArray;
                        int num = pData.getCount();
                        for (int i = 0; i < num; ++i)
                        {
                            val.Add(pData.getTypedValueByIndex(i));
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// 尝试获取请求UDX数据集
        /// </summary>
        /// <returns>尝试获取请求UDX数据集</returns>
        public UdxDataset tryGetUdxDataset()
        {
            // Returns the whole request dataset instead of one value. null stands for every
            // failure: a flag that is not OK, a MIME other than the two XML forms, a load that
            // reports false, or an exception.
            try
            {
                if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
                {
                    if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                    {
                        UdxDataset pSet = new UdxDataset();
                        // Here the boolean result of the load is checked, whereas the single-value
                        // readers rely on the later kernel access to fail.
                        bool pRet = pSet.LoadFromXmlFile(mModelServiceContext.getRequestDataBody());
                        if (pRet == false)
                        {
                            pSet = null;
                        }
                        return pSet;
                    }
                    else if (mModelServiceContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_STREAM)
                    {
                        UdxDataset pSet = new UdxDataset();
                        bool pRet = pSet.LoadFromXmlStream(mModelServiceContext.getRequestDataBody());
                        if (pRet == false)
                        {
                            pSet = null;
                        }
                        return pSet;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// 执行单一UDX数值映射操作
        /// </summary>
        /// <param name="pResultSaveName">结果文件名</param>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>是否执行成功</returns>
        public bool conductSimpleFileMapping(string pResultSaveName, string name, Object value, EKernelType pType)
        {
            // Writes one named value as a UDX XML file in the current data directory and records
            // its path as the result. The name is used as given with no extension added, so
            // doResponseData_SimpleUDX's "udx_xml_height" becomes a file without an extension.
            mSavePath = mModelServiceContext.getCurrentDataDirectory();
            mSaveName = pResultSaveName.Trim();

            pResultSaveName = mSavePath + mSaveName;
            // The result path is recorded before the type is checked. For an unhandled type
            // nothing is written and false is returned, and getRealResultSaveName then empties the
            // path unless a file already exists there.
            mReturnFileFullName = pResultSaveName;
            // Convert.ToInt32 accepts numbers and numeric strings and rounds fractional values,
            // with ties going to the even integer, so 2.5 becomes 2 and 3.5 becomes 4. A null
            // value becomes 0, and an out-of-range value throws an OverflowException that is not
            // caught.
            if (pType == EKernelType.EKT_INT)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelIntValue).setTypedValue(Convert.ToInt32(value));

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_REAL)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelRealValue).setTypedValue(Convert.ToDouble(value));
                
                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_STRING)
            {
                // Convert.ToString turns a null value into an empty string, so null is written as
                // "".
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelStringValue).setTypedValue(Convert.ToString(value));

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR2)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                // The vector branches need value to already be a Vector2d, Vector3d or Vector4d.
                // Any other object makes the cast throw an InvalidCastException, which reaches the
                // caller.
                Vector2d vValue= (Vector2d)value;
                (node.getKernel() as UdxKernelVector2dValue).setTypedValue(vValue.x, vValue.y);

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR3)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector3d vValue = (Vector3d)value;
                (node.getKernel() as UdxKernelVector3dValue).setTypedValue(vValue.x, vValue.y, vValue.z);

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR4)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector4d vValue = (Vector4d)value;
                (node.getKernel() as UdxKernelVector4dValue).setTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 执行单一UDX数值数组映射操作
        /// </summary>
        /// <param name="pResultSaveName">结果文件名</param>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值列表</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>是否执行成功</returns>
        public bool conductSimpleFileMapping(string pResultSaveName, string name, Object[] value, EKernelType pType)
        {
            // Same as the single-value overload, but for the list kernel types. Each element is
            // converted or cast separately, so one bad element throws after the earlier ones were
            // added. An empty array still writes a node with no values.
            mSavePath = mModelServiceContext.getCurrentDataDirectory();
            mSaveName = pResultSaveName.Trim();

            pResultSaveName = mSavePath + mSaveName;
            mReturnFileFullName = pResultSaveName;
            // Single-value types such as EKT_INT are not accepted here and fall through to false.
            if (pType == EKernelType.EKT_INT_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelIntArray da = node.getKernel() as UdxKernelIntArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToInt32(value[i]));
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_REAL_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelRealArray da = node.getKernel() as UdxKernelRealArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToDouble(value[i]));
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_STRING_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelStringArray da = node.getKernel() as UdxKernelStringArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToString(value[i]));
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR2_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector2dArray da = node.getKernel() as UdxKernelVector2dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector2d vValue = (Vector2d)value[i];
                    da.addTypedValue(vValue.x, vValue.y);
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR3_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector3dArray da = node.getKernel() as UdxKernelVector3dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector3d vValue = (Vector3d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z);
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR4_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector4dArray da = node.getKernel() as UdxKernelVector4dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector4d vValue = (Vector4d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 执行单一UDX数值数组映射操作
        /// </summary>
        /// <param name="pResultSaveName">结果文件名</param>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值列表</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>是否执行成功</returns>
        public bool conductSimpleFileMapping(string pResultSaveName, string name, List<Object> value, EKernelType pType)
        {
            // Identical to the Object[] overload except that it reads Count instead of Length. A
            // null list throws at value.Count inside the matching branch.
            mSavePath = mModelServiceContext.getCurrentDataDirectory();
            mSaveName = pResultSaveName.Trim();

            pResultSaveName = mSavePath + mSaveName;
            mReturnFileFullName = pResultSaveName;
            if (pType == EKernelType.EKT_INT_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelIntArray da = node.getKernel() as UdxKernelIntArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToInt32(value[i]));
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_REAL_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelRealArray da = node.getKernel() as UdxKernelRealArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToDouble(value[i]));
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_STRING_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelStringArray da = node.getKernel() as UdxKernelStringArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToString(value[i]));
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR2_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector2dArray da = node.getKernel() as UdxKernelVector2dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector2d vValue = (Vector2d)value[i];
                    da.addTypedValue(vValue.x, vValue.y);
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR3_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector3dArray da = node.getKernel() as UdxKernelVector3dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector3d vValue = (Vector3d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z);
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }
            else if (pType == EKernelType.EKT_VECTOR4_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector4dArray da = node.getKernel() as UdxKernelVector4dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector4d vValue = (Vector4d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);
                }

                dataset.FormatToXmlFile(pResultSaveName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 执行单一UDX数值映射操作,返回UdxDataset
        /// </summary>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>UdxDataset</returns>
        public UdxDataset conductMemoryUDXFileMapping(string name, Object value, EKernelType pType)
        {
            // Builds the same one-node dataset as conductSimpleFileMapping but returns it in
            // memory, touching no fields and no disk. Unhandled types give null.
            if (pType == EKernelType.EKT_INT)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelIntValue).setTypedValue(Convert.ToInt32(value));

                return dataset;
            }
            else if (pType == EKernelType.EKT_REAL)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelRealValue).setTypedValue(Convert.ToDouble(value));

                return dataset;
            }
            else if (pType == EKernelType.EKT_STRING)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelStringValue).setTypedValue(Convert.ToString(value));

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR2)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector2d vValue = (Vector2d)value;
                (node.getKernel() as UdxKernelVector2dValue).setTypedValue(vValue.x, vValue.y);

                return dataset;
            }

            else if (pType == EKernelType.EKT_VECTOR3)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector3d vValue = (Vector3d)value;
                (node.getKernel() as UdxKernelVector3dValue).setTypedValue(vValue.x, vValue.y, vValue.z);

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR4)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector4d vValue = (Vector4d)value;

                (node.getKernel() as UdxKernelVector4dValue).setTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);
                return dataset;
            }

            return null;
        }

        /// <summary>
        /// 执行单一UDX数值数组映射操作,返回UdxDataset
        /// </summary>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值列表</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>UdxDataset</returns>
        public UdxDataset conductMemoryUDXFileMapping(string name, Object[] value, EKernelType pType)
        {
            // List-type counterpart that returns the dataset. Elements are converted one by one as
            // in the file version, and single-value types give null.
            if (pType == EKernelType.EKT_INT_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelIntArray da = node.getKernel() as UdxKernelIntArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToInt32(value[i]));
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_REAL_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelRealArray da = node.getKernel() as UdxKernelRealArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToDouble(value[i]));
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_STRING_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelStringArray da = node.getKernel() as UdxKernelStringArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToString(value[i]));
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR2_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector2dArray da = node.getKernel() as UdxKernelVector2dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector2d vValue = (Vector2d)value[i];
                    da.addTypedValue(vValue.x, vValue.y);
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR3_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector3dArray da = node.getKernel() as UdxKernelVector3dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector3d vValue = (Vector3d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z);
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR4_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector4dArray da = node.getKernel() as UdxKernelVector4dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector4d vValue = (Vector4d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);
                }

                return dataset;
            }

            return null;
        }

        /// <summary>
        /// 执行单一UDX数值数组映射操作,返回UdxDataset
        /// </summary>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值列表</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>UdxDataset</returns>
        public UdxDataset conductMemoryUDXFileMapping(string name, List<Object> value, EKernelType pType)
        {
            // Same as the Object[] version, for a List<Object>.
            if (pType == EKernelType.EKT_INT_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelIntArray da = node.getKernel() as UdxKernelIntArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToInt32(value[i]));
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_REAL_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelRealArray da = node.getKernel() as UdxKernelRealArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToDouble(value[i]));
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_STRING_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelStringArray da = node.getKernel() as UdxKernelStringArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToString(value[i]));
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR2_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector2dArray da = node.getKernel() as UdxKernelVector2dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector2d vValue = (Vector2d)value[i];
                    da.addTypedValue(vValue.x, vValue.y);
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR3_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector3dArray da = node.getKernel() as UdxKernelVector3dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector3d vValue = (Vector3d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z);
                }

                return dataset;
            }
            else if (pType == EKernelType.EKT_VECTOR4_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector4dArray da = node.getKernel() as UdxKernelVector4dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector4d vValue = (Vector4d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);
                }

                return dataset;
            }

            return null;
        }

        /// <summary>
        /// 执行单一UDX数值映射操作,返回Xml格式字符串数据
        /// </summary>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>Xml格式字符串数据</returns>
        public string conductMemoryUDXStringMapping(string name, Object value, EKernelType pType)
        {
            // Serializes a one-node dataset to XML text with FormatToXmlStream. For an unhandled
            // type retString stays "", which doResponseData_SimpleUDX treats as failure.
            string retString = "";
            if (pType == EKernelType.EKT_INT)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelIntValue).setTypedValue(Convert.ToInt32(value));

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_REAL)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelRealValue).setTypedValue(Convert.ToDouble(value));

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_STRING)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                (node.getKernel() as UdxKernelStringValue).setTypedValue(Convert.ToString(value));

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR2)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector2d vValue = (Vector2d)value;
                (node.getKernel() as UdxKernelVector2dValue).setTypedValue(vValue.x, vValue.y);

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR3)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector3d vValue = (Vector3d)value;
                (node.getKernel() as UdxKernelVector3dValue).setTypedValue(vValue.x, vValue.y, vValue.z);

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR4)
            {
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                Vector4d vValue = (Vector4d)value;
                (node.getKernel() as UdxKernelVector4dValue).setTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);

                retString = dataset.FormatToXmlStream();
            }

            return retString;
        }

        /// <summary>
        /// 执行单一UDX数值数组映射操作,返回Xml格式字符串数据
        /// </summary>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值列表</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>Xml格式字符串数据</returns>
        public string conductMemoryUDXStringMapping(string name, Object[] value, EKernelType pType)
        {
            // List-type version; returns "" for single-value types.
            string retString = "";
            if (pType == EKernelType.EKT_INT_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelIntArray da = node.getKernel() as UdxKernelIntArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToInt32(value[i]));
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_REAL_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelRealArray da = node.getKernel() as UdxKernelRealArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToDouble(value[i]));
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_STRING_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelStringArray da = node.getKernel() as UdxKernelStringArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToString(value[i]));
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR2_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector2dArray da = node.getKernel() as UdxKernelVector2dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector2d vValue = (Vector2d)value[i];
                    da.addTypedValue(vValue.x, vValue.y);
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR3_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector3dArray da = node.getKernel() as UdxKernelVector3dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector3d vValue = (Vector3d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z);
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR4_LIST)
            {
                int num = value.Length;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector4dArray da = node.getKernel() as UdxKernelVector4dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector4d vValue = (Vector4d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);
                }

                retString = dataset.FormatToXmlStream();
            }

            return retString;
        }

        /// <summary>
        /// 执行单一UDX数值数组映射操作,返回Xml格式字符串数据
        /// </summary>
        /// <param name="name">UDX数值结点名称</param>
        /// <param name="value">UDX数值列表</param>
        /// <param name="pType">UDX数值类型</param>
        /// <returns>Xml格式字符串数据</returns>
        public string conductMemoryUDXStringMapping(string name, List<Object> value, EKernelType pType)
        {
            // Same as the Object[] version, for a List<Object>.
            string retString = "";
            if (pType == EKernelType.EKT_INT_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelIntArray da = node.getKernel() as UdxKernelIntArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToInt32(value[i]));
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_REAL_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelRealArray da = node.getKernel() as UdxKernelRealArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToDouble(value[i]));
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_STRING_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelStringArray da = node.getKernel() as UdxKernelStringArray;
                for (int i = 0; i < num; ++i)
                {
                    da.addTypedValue(Convert.ToString(value[i]));
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR2_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector2dArray da = node.getKernel() as UdxKernelVector2dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector2d vValue = (Vector2d)value[i];
                    da.addTypedValue(vValue.x, vValue.y);
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR3_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector3dArray da = node.getKernel() as UdxKernelVector3dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector3d vValue = (Vector3d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z);
                }

                retString = dataset.FormatToXmlStream();
            }
            else if (pType == EKernelType.EKT_VECTOR4_LIST)
            {
                int num = value.Count;
                UdxDataset dataset = new UdxDataset();
                UdxNode node = dataset.addChildNode(name, pType);
                UdxKernelVector4dArray da = node.getKernel() as UdxKernelVector4dArray;
                for (int i = 0; i < num; ++i)
                {
                    Vector4d vValue = (Vector4d)value[i];
                    da.addTypedValue(vValue.x, vValue.y, vValue.z, vValue.m);
                }

                retString = dataset.FormatToXmlStream();
            }

            return retString;
        }

        /// <summary>
        /// 向集成服务请求一个数据映射的结果文件或结果字符串
        /// </summary>
        /// <param name="pStateId1">状态ID</param>
        /// <param name="pEventId1">事件ID</param>
        /// <param name="mappingMethod">映射工具名字</param>
        /// <returns>数据映射后的结果文件或结果字符串</returns>
        public string doRequestEvent_MappingData(string pStateId1, string pEventId1, string mappingMethod)
        {
            // The event is fired before data is requested for the same state and event. The
            // request flag read afterwards decides between mapping the data and finalizing.
            mModelServiceContext.onFireEvent(pStateId1, pEventId1);
            mModelServiceContext.onRequestData(pStateId1, pEventId1);

            string data_path = "";
            if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                // Maps with an empty result name, so conductUDXMapping picks the default: the
                // event-based name for an XML file request, the name inside the archive for a zip,
                // or the raw file's own name. Its boolean result is ignored; getRealResultSaveName
                // returns "" when no file exists at the recorded path.
                connectDataMappingMethod(mappingMethod);
                conductUDXMapping("");
                data_path = getRealResultSaveName();
            }
            else
            {
                // On a failed request the context is finalized and the returned path stays "".
                mModelServiceContext.onFinalize();
            }
            mModelServiceContext.onPostMessageInfo("data_path" + data_path);
            return data_path;
        }

        /// <summary>
        /// 向集成服务请求一个UdxDataset数据
        /// </summary>
        /// <param name="pStateId1">状态ID</param>
        /// <param name="pEventId1">事件ID</param>
        /// <returns>UdxDataset</returns>
        public UdxDataset doRequestEvent_GetUDX(string pStateId1, string pEventId1)
        {
            // Follows the same request sequence as doRequestEvent_MappingData, but parses the data
            // into a dataset. null comes back when the request failed, after finalizing, and also
            // when parsing failed, without finalizing.
            mModelServiceContext.onFireEvent(pStateId1, pEventId1);
            mModelServiceContext.onRequestData(pStateId1, pEventId1);

            if (mModelServiceContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                UdxDataset dataset = tryGetUdxDataset();
                return dataset;
            }
            else
            {
                mModelServiceContext.onFinalize();
            }
            return null;
        }

        /// <summary>
        /// 获取当前的deploy模式,deploy模式下返回整个文件,load模式下返回文件路径名
        /// </summary>
        /// <returns>Deploy模式返回Int值0,Load模式返回Int值1</returns>
        public int getResponseStyle()
        {
            // Reads the style number from the first line of data_style.txt in the application base
            // directory. Taking the parent of the combined path and appending the name again gives
            // the same file. A missing file yields 0.
            string fn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data_style.txt");

            string fPath = Directory.GetParent(fn).FullName;
            string configFile = fPath + "\\data_style.txt";
            if (!File.Exists(configFile))
                return 0;
            string str;
            using (StreamReader sr = new StreamReader(configFile))
            {
                str = sr.ReadLine();
            }
            // int.Parse accepts surrounding whitespace such as " 1 " but throws on any other text.
            // An empty file makes ReadLine return null, so int.Parse throws; neither exception is
            // caught here.
            int style = int.Parse(str);
            return style;
        }

        /// <summary>
        /// 完成对数据映射比如UDX-XML到UDX-FILE的相关工作,并将结果通过UdxClient返回给客户端
        /// </summary>
        /// <param name="pStateId1">状态ID</param>
        /// <param name="pEventId1">事件ID</param>
        /// <param name="file_name">结果文件名</param>
        /// <param name="mappingMethod">映射工具名字</param>
        public void doResponseData_MappingData(string pStateId1, string pEventId1, string file_name, string mappingMethod)
        {
            // The style chooses the response shape: 1 maps the file to UDX XML, 2 returns the file
            // path as it is, and any other value, including the 0 returned when no style file
            // exists, packs files into a zip. In every branch onResponseData is called last, after
            // the flag, MIME and body are set.
            int style = getResponseStyle();
            mModelServiceContext.onPostMessageInfo("response_style: " + style);
            if (style == 1)
            {
                //load模式获取数据的方法
                mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                // The response flag and MIME are set before conductFileMapping because that method
                // reads them to select its XML_FILE branch.
                mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);

                string prename = Path.GetFileNameWithoutExtension(file_name);
                // A result file "dem.tif" gives "udx_xml_dem.xml", which conductFileMapping places
                // in the current data directory.
                string resultFileName = "udx_xml_" + prename + ".xml";

                connectDataMappingMethod(mappingMethod); 
                bool re01 = conductFileMapping(resultFileName, file_name);
                // If mapping fails, the response falls back to the raw file with the flag still
                // OK, so the client gets the unmapped path instead of an error.
                if (re01 == false)
                {
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_RAW_FILE);
                    mModelServiceContext.setResponseDataBody(file_name);
                }
                else
                {
                    string returnResultSaveName = getRealResultSaveName();//自动添加上的UDX文件名
                    mModelServiceContext.setResponseDataBody(returnResultSaveName);
                }
            }
            else if (style == 2)
            {
                //deploy模式下直接返回具体的路径名,这样GUI端也可以获取同样的路径名称调用本机的服务.
                //服务器返回本机可以访问的数据：只需要直接返回文件名就可以了。
                bool status = File.Exists(file_name);
                // Only existence is checked, and the path is returned unchanged so that a caller
                // on the same machine can open it directly. A missing file becomes an error
                // response with an empty body.
                if (status == true)
                {
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_RAW_FILE);
                    mModelServiceContext.setResponseDataBody(file_name);
                }
                else
                {
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_ERROR);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_RAW_FILE);
                    mModelServiceContext.setResponseDataBody("");
                }
            }
            else
            {
                //服务器返回压缩包：如果只包含一个文件且是UDXFILE可以在Query端调用该方法同Load模式一样转换成UDXFile,
                mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                // The zip MIME is set first and is changed to RAW_FILE below only when no mapping
                // method is given.
                mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_ZIP_FILE);

                string prename = Path.GetFileNameWithoutExtension(file_name);
                string resultFileName = "udx_zip_" + prename + ".zip";

                // With an empty mapping method, the RAW_FILE MIME sends conductFileMapping down
                // its raw branch. The body then becomes a ';'-joined list of the matching files,
                // and the zip name computed above goes unused.
                if (mappingMethod == "")
                {
                    //说明是非udx化的情况.根据api说明其返回的数据应该是MODEL_RAW_FILE.
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_RAW_FILE);
                }

                List<string> rawFiles = new List<string>();
                string filepath = Directory.GetParent(file_name).FullName;
                string fnameonly = Path.GetFileNameWithoutExtension(file_name);
                // Collects every file in the same folder that shares the base name, so "dem.tif"
                // also picks up "dem.tfw". The given file is always among the matches when it
                // exists.
                string[] allfiles = Directory.GetFiles(filepath, fnameonly + ".*");
                for (int i = 0; i < allfiles.Length; i++)
                {
                    string f = allfiles[i];
                    rawFiles.Add(f);
                }
                connectDataMappingMethod(mappingMethod);
                // The count passed is the number of files found, so it matches rawFiles exactly.
                bool re01 = conductFileMapping(resultFileName, rawFiles, allfiles.Length);
                if (re01 == false)
                {
                    // A failure reports an error with the XML_FILE MIME and an empty body,
                    // whichever MIME was chosen above.
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_ERROR);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);
                    mModelServiceContext.setResponseDataBody("");
                }
                else
                {
                    string returnResultSaveName = getRealResultSaveName();//自动添加上的UDX文件名
                    mModelServiceContext.setResponseDataBody(returnResultSaveName);
                }
            }

            mModelServiceContext.onResponseData(pStateId1, pEventId1);
        }

        /// <summary>
        /// 完成对简单数据类型映射对UDXDataset的相关工作,如果数据存取方式为Memory则返回包含UDXDataset的xml格式的字符串流;如果数据存取方式为file则返回包含UDXDataset的完整文件路径名
        /// </summary>
        /// <param name="pStateId1">状态ID</param>
        /// <param name="pEventId1">事件ID</param>
        /// <param name="value">结果数据值</param>
        /// <param name="nodeName">结果数据重新映射成UDXDataset类型后的结点名</param>
        /// <param name="pKernelType">结果数据重新映射成UDXDataset类型的类型</param>
        public void doResponseData_SimpleUDX(string pStateId1, string pEventId1, Object value, string nodeName, EKernelType pKernelType)
        {
            // Style 1 returns the value as XML text in the body. Every other style, including 2,
            // writes a file named "udx_xml_" plus the node name, with no extension, and returns
            // its path.
            int style = getResponseStyle();
            if (style == 1)
            {
                //load模式获取数据的方法
                mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_STREAM);
                string res = conductMemoryUDXStringMapping(nodeName, value, pKernelType);
                // An empty string from conductMemoryUDXStringMapping means the kernel type was not
                // one of the six single-value types. The error response then carries that empty
                // body.
                if (res != "")
                {
                    mModelServiceContext.setResponseDataBody(res);
                }
                else
                {
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_ERROR);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_STREAM);
                    mModelServiceContext.setResponseDataBody(res);
                }
            }
            else
            {
                mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);
                // For nodeName "height" the file is "udx_xml_height" in the current data
                // directory, and its path comes back through getRealResultSaveName, which checks
                // that the file exists. value is declared as Object, so list kernel types reach
                // the single-value overload and return false.
                bool b_stat = conductSimpleFileMapping("udx_xml_" + nodeName, nodeName, value, pKernelType);
                if (b_stat == true)
                {
                    mModelServiceContext.setResponseDataBody(getRealResultSaveName());
                }
                else
                {
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_ERROR);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);
                    mModelServiceContext.setResponseDataBody("");
                }
            }
            mModelServiceContext.onResponseData(pStateId1, pEventId1);
        }

        /// <summary>
        /// 完成对udxdataset的相关工作,如果数据存取方式为Memory则返回包含UDXDataset的xml格式的字符串流;如果数据存取方式为file则返回包含UDXDataset的完整文件路径名
        /// </summary>
        /// <param name="pStateId1">状态ID</param>
        /// <param name="pEventId1">事件ID</param>
        /// <param name="dataset">结果数据集</param>
        public void doResponseData_UdxDataset(string pStateId1, string pEventId1, UdxDataset dataset)
        {
            // Style 1 serializes the dataset into the body. Other styles write it to "udx_xml_"
            // plus the event id plus ".xml" in the current data directory. A null dataset or a
            // formatting error is caught in either branch and becomes an error response.
            int style = getResponseStyle();
            if (style == 1)
            {
                //load模式获取数据的方法
                mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_STREAM);
                string res = "";
                try
                {
                    // If FormatToXmlStream throws, res is still "", so the error body is empty.
                    res = dataset.FormatToXmlStream();
                    mModelServiceContext.setResponseDataBody(res);
                }
                catch (Exception)
                {
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_ERROR);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_STREAM);
                    mModelServiceContext.setResponseDataBody(res);
                }
            }
            else
            {
                mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
                mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);

                mSavePath = mModelServiceContext.getCurrentDataDirectory();
                // The file name depends only on the event id, so a later response for the same
                // event overwrites the earlier file.
                mSaveName = "udx_xml_" + pEventId1 + ".xml";
                string savePath = mSavePath + mSaveName;
                mReturnFileFullName = savePath;
                try
                {
                    dataset.FormatToXmlFile(savePath);
                    // The fields are set directly rather than through conductSimpleFileMapping,
                    // and getRealResultSaveName confirms the written file exists before its path
                    // becomes the body.
                    mModelServiceContext.setResponseDataBody(getRealResultSaveName());
                }
                catch (Exception)
                {
                    mModelServiceContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_ERROR);
                    mModelServiceContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);
                    mModelServiceContext.setResponseDataBody("");
                }
            }
            mModelServiceContext.onResponseData(pStateId1, pEventId1);
        }
    }
}
