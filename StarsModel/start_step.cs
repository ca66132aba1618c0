/*
 * Runs one model step inside a model service container: Main initializes the service context from
 * three command-line arguments and hands it to RunModel. RunModel enters a named state, copies a
 * plugin folder into the run's data directory, pulls five input files into the application folder
 * under fixed names, runs an external program on them, and publishes three result files. Inputs
 * and outputs go through the same context one at a time, so each getRequestData call reads the
 * latest onRequestData and each set of response values precedes its onResponseData. Main reports
 * any exception that escapes RunModel to the context.
 */
using System;
//我们要引入ELVATIA.Model的命名空间，以使用ModelServiceContext类
using ELVATIA.Model;
using System.IO;
using start_step;

namespace StarsModel
{
    /// <summary>
    /// ProjectPath is the application base directory; inputs are copied into it under fixed names
    /// and results are read back from it.
    /// </summary>
    class start_step
    {
        //存储算法和数据的路径
        public static String ProjectPath = AppDomain.CurrentDomain.BaseDirectory;


        /// <summary>
        /// 模型主体函数，模型执行功能应该写在此处
        /// </summary>
        /// <param name="pContext">ELVATIA.Model.ModelServiceContext类的对象</param>
        /// <param name="pHandler">ELVATIA.Model.ModelDataHandler类的对象</param>
        private static void RunModel(ModelServiceContext pContext, ModelDataHandler pHandler)
        {
            // Must run after a successful onInitialize; inputs, processing and outputs happen in
            // strict order, and a failed or unsupported input returns early without leaving the
            // state or publishing any output.
            String request_dbf = "";
            String request_csv = "";
            String request_shx = "";
            String request_shp = "";
            String request_xml = "";

            String cmd = "";
            //运行开始时，必须显示的调用ModelServiceContext类的onEnterState方法
            String modelStateName = "StarsModelState_step1";
            // Once the state is entered, the Assembly folder is copied into the data directory;
            // with a base directory such as C:\m\bin\, GetParent gives C:\m\bin and Parent gives
            // C:\m, so the source is C:\m\Assembly, and a missing folder copies nothing.
            pContext.onEnterState(modelStateName);

            //运行期临时目录
            String target = pContext.getCurrentDataDirectory();
            //Assembly目录下的插件路径
            String source = Directory.GetParent(ProjectPath).Parent.FullName + "\\Assembly";
            //复制文件
            CopyDir(source, target);

            #region 数据处理部分
            #region 模型输入
            // Each input uses the same steps: fire the event, request the data, check the flag,
            // then the MIME type; both raw file and raw stream bodies are treated as a local path
            // and copied over any earlier JS.dbf in ProjectPath.
            string requestName4 = "stars_dbf";
            pContext.onFireEvent(modelStateName, requestName4);
            pContext.onRequestData(modelStateName, requestName4);
            
            if (pContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_FILE)
                {
                    request_dbf= pContext.getRequestDataBody();
                    File.Copy(request_dbf, ProjectPath + "JS.dbf", true);
                }
                else if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_STREAM)
                {
                    request_dbf = pContext.getRequestDataBody();
                    File.Copy(request_dbf, ProjectPath + "JS.dbf", true);
                }
                else
                {
                    // Any other MIME type stops the run after printing, so later inputs are never
                    // requested.
                    Console.WriteLine("Can not support this format.");
                    return;
                }
            }
            else
            {
                Console.WriteLine("Request input data stars_dbf failed.");
                return;
            }
          

            // The fixed names matter because the program started below receives exactly these
            // paths.
            string requestName = "stars_csv";
            pContext.onFireEvent(modelStateName, requestName);
            pContext.onRequestData(modelStateName, requestName);
            
            if (pContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_FILE)
                {
                    request_csv = pContext.getRequestDataBody();
                    File.Copy(request_csv, ProjectPath + "gdp.csv", true);

                }
                else if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_STREAM)
                {
                    request_csv = pContext.getRequestDataBody();
                    File.Copy(request_csv, ProjectPath + "gdp.csv", true);       

                }
                else
                {
                    Console.WriteLine("Can not support this format.");
                    return;
                }

            }
            else
            {
                Console.WriteLine("Request input data stars_csv failed.");
                return;
            }
          
            // The index, geometry and metadata files are stored as JS.shx, JS.shp and JS.shp.xml,
            // sharing the JS base name of the dbf.
            string requestName5 = "stars_shx";
            pContext.onFireEvent(modelStateName, requestName5);
            pContext.onRequestData(modelStateName, requestName5);
           
            if (pContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_FILE)
                {
                    request_shx = pContext.getRequestDataBody();
                    File.Copy(request_shx, ProjectPath + "JS.shx", true);

                }
                else if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_STREAM)
                {
                    request_shx = pContext.getRequestDataBody();
                    File.Copy(request_shx, ProjectPath + "JS.shx", true);

                }
                else
                {
                    Console.WriteLine("Can not support this format.");
                    return;
                }
            }
            else
            {
                Console.WriteLine("Request input data stars_shx failed.");
                return;
            }
            

            string requestName1 = "stars_shp";
            pContext.onFireEvent(modelStateName, requestName1);
            pContext.onRequestData(modelStateName, requestName1);
            
            if (pContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_FILE)
                {
                    request_shp = pContext.getRequestDataBody();
                    File.Copy(request_shp, ProjectPath+"JS.shp", true);
                }
                else if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_STREAM)
                {
                    request_shp = pContext.getRequestDataBody();
                    File.Copy(request_shp, ProjectPath + "JS.shp", true);
                }
                else
                {
                    Console.WriteLine("Can not support this format.");
                    return;
                }

            }
            else
            {
                Console.WriteLine("Request input data stars_shp failed.");
                return;
            }

            string requestName3 = "stars_xml";
            pContext.onFireEvent(modelStateName, requestName3);
            pContext.onRequestData(modelStateName, requestName3);
            if (pContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_FILE)
                {
                    request_xml = pContext.getRequestDataBody();
                    File.Copy(request_xml, ProjectPath + "JS.shp.xml", true);

                }
                else if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_RAW_STREAM)
                {
                    request_xml = pContext.getRequestDataBody();

                    File.Copy(request_xml, ProjectPath + "JS.shp.xml", true);

                }
                else
                {
                    Console.WriteLine("Can not support this format.");
                    return;
                }

            }
            else
            {
                Console.WriteLine("Request input data stars_xml failed.");
                return;
            }
            #endregion

            #region 数据处理
            // set_up_2.exe runs with ProjectPath as working directory and receives the five input
            // paths on standard input in the order dbf, csv, shx, shp, xml; the call blocks until
            // it exits.
            cmd =@"set_up_2.exe";
            ProcessUtil.start(ProjectPath, cmd, ProjectPath+"JS.dbf", ProjectPath+"gdp.csv", ProjectPath+"JS.shx", ProjectPath+"JS.shp", ProjectPath+"JS.shp.xml");
            #endregion

            #region 模型输出
            // Each result is taken from the base directory under a fixed name and copied into the
            // data directory; if the file is absent, File.Copy throws and Main posts the message.
            string responseName = "stars_allLag";
            pContext.onFireEvent(modelStateName, responseName);
            //结果文件及路径
            string target_Path = pContext.getCurrentDataDirectory();
            // The file name is appended to the data directory with no separator added.
            string response = target_Path + "allLag.out";

            string source_Path = AppDomain.CurrentDomain.BaseDirectory + "allLag.out";
            //复制文件及输出路径
            File.Copy(source_Path, response, true);
            //设置输出
            pContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
            // Flag, MIME and body are all set before onResponseData for the same response name;
            // the body is the path of the copy, not its content.
            pContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_RAW_FILE);
            pContext.setResponseDataBody(response);
            pContext.onResponseData(modelStateName, responseName);


            String responseName1 = "stars_allX";
            pContext.onFireEvent(modelStateName, responseName1);
            //结果文件及路径
            String target_Path1 = pContext.getCurrentDataDirectory();
            // allX.out follows the same copy-then-respond steps, placed in the same data directory
            // as allLag.out.
            String response1 = target_Path + "allX.out";
            //项目文件及路径
            String source_Path1 = AppDomain.CurrentDomain.BaseDirectory + "allX.out";
            //复制文件及输出路径
           
            File.Copy(source_Path1, response1, true);
            //设置输出
            pContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
            pContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_RAW_FILE);
            pContext.setResponseDataBody(response1);
            pContext.onResponseData(modelStateName, responseName1);
            

            // pic_tab.txt is the third and last response.
            String responseName2 = "stars_pic_tab";
            pContext.onFireEvent(modelStateName, responseName2);
            //结果文件及路径
            String response2 = target_Path + "pic_tab.txt";
            //项目文件及路径
            String source_Path2 = AppDomain.CurrentDomain.BaseDirectory + "pic_tab.txt";
            //复制文件及输出路径
            File.Copy(source_Path2, response2, true);
            //设置输出
            pContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
            pContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_RAW_FILE);
            pContext.setResponseDataBody(response2);
            pContext.onResponseData(modelStateName, responseName2);
            #endregion
            #endregion

            // Leaving the state and finalizing happen only when every input and output succeeded;
            // Main calls onFinalize again afterwards.
            pContext.onLeaveState(modelStateName);
            pContext.onFinalize();
        }
        //复制文件夹方法
        public static void CopyDir(String fromDir, String toDir)
        {
            // Recursive copy: a missing source returns with nothing copied, the target is created
            // if needed, files overwrite same-named ones, and each subfolder is copied into a
            // folder of the same name, so fromDir\a\b.txt lands at toDir\a\b.txt.
            if (!Directory.Exists(fromDir))
            {
                return;
            }

            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }

            String[] files = Directory.GetFiles(fromDir);

            foreach (String file in files)
            {
                String name = Path.GetFileName(file);
                String dest = Path.Combine(toDir, name);
                File.Copy(file, dest, true);//复制文件
            }

            String[] folders = Directory.GetDirectories(fromDir);

            foreach (String folder in folders)
            {
                String name = Path.GetFileName(folder);
                String dest = Path.Combine(toDir, name);
                CopyDir(folder, dest);//构建目录
            }
        }
        //模型运行的主函数
        static void Main(string[] args)
        {
            // Three arguments are required and passed unchanged to onInitialize; with fewer, a
            // message is printed and the program exits before any context is created.
            if (args.Length < 3)
            {
                System.Console.WriteLine("Please run in model container.");
                return;
            }

            ELVATIA.Model.ModelServiceContext pContext = new ELVATIA.Model.ModelServiceContext();
            ModelDataHandler pHandler = new ModelDataHandler(pContext);

            var instanceId = pContext.onInitialize(args[0], args[1], args[2]);
            // An empty Guid from onInitialize marks failure; the context is finalized and the
            // model is not run.
            if (instanceId == default(Guid))
            {
                System.Console.WriteLine("Init failed.");
                pContext.onFinalize();
                return;
            }

            try
            {
                RunModel(pContext, pHandler);
            }
            catch (System.Exception e)
            {
                // Only the exception message is posted; onFinalize still runs afterwards, whether
                // the run succeeded or failed.
                pContext.onPostErrorInfo(e.Message);
            }
            pContext.onFinalize();
        }
    }
}
