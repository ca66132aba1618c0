/*
 * Runs a three-stage modelling workflow inside a model service container. First the bundled script
 * folder and a seed output folder are copied into the model instance directory. Then, in the fixed
 * order samplepoint, trainANN, specialization, each stage enters a named state, obtains its inputs
 * through the context, and runs a Python script through cmd.exe with the same sampledata and
 * output folders. Each stage copies the files it produced into the current data directory and
 * returns them as responses. Main builds the context from three command-line arguments and posts
 * any exception message before finalizing.
 */
using ELVATIA.Model;
using System;

namespace Gcam_ca_Model
{
    class program
    {
        public static string projectPath = System.AppDomain.CurrentDomain.BaseDirectory;

        public static void runModel(ModelServiceContext pContext, ModelDataHandler pHandler)
        {
            string currentDir = pContext.getCurrentDataDirectory();
            // The bundle sits beside the executable's folder: a base directory D:\m\bin\ gives
            // D:\m\bin from GetParent and D:\m from Parent, so the interpreter is
            // D:\m\Assembly\GCAM-CA-model\py2.7\python.exe.
            string pythonPath = System.IO.Directory.GetParent(projectPath).Parent.FullName + @"\Assembly\GCAM-CA-model\py2.7\python.exe";
            string gcamca = System.IO.Directory.GetParent(projectPath).Parent.FullName + @"\Assembly\GCAM-CA-model\gcam-ca";
            // All per-run files live under the instance directory: the scripts in gcam-ca, the
            // inputs in sampledata and the results in output.
            string name = pContext.getModelInstanceDirectory();
            string sampledata = name + @"\GCAM-CA-model\sampledata\";
            string gcam_ca = name + @"\GCAM-CA-model\gcam-ca\";
            // CopyDir overwrites same-named files, so each run refreshes the scripts; a missing
            // source folder copies nothing and raises no error.
            program.CopyDir(gcamca, gcam_ca);
            string output = name + @"\GCAM-CA-model\output\";
            string assemblyOutput = System.IO.Directory.GetParent(projectPath).Parent.FullName + @"\Assembly\GCAM-CA-model\output";
            program.CopyDir(assemblyOutput, output);

            //samplepoint.py
            string SamplepointState = "samplepoint";
            pContext.onEnterState(SamplepointState);
            string RequestDataPrepare_tif_files = "Prepare_tif_files";
            // The event is fired and the request made first; the flag, MIME and body read next
            // describe what that request returned.
            pContext.onFireEvent(SamplepointState, RequestDataPrepare_tif_files);
            pContext.onRequestData(SamplepointState, RequestDataPrepare_tif_files);
            string requestBodyPath = "";
            string sampledataPath = "";

            // Only an OK ZIP body is accepted, and it is extracted into sampledata. Any other
            // outcome returns early without leaving the state; Main still finalizes the context.
            if (pContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_ZIP_FILE)
                {
                    requestBodyPath = pContext.getRequestDataBody();
                    sampledataPath = name + @"\GCAM-CA-model\sampledata";
                    ZipUtil.unZipFile(requestBodyPath, sampledataPath);
                }
                else
                {
                    Console.WriteLine("Can not support this format.");
                    return;
                }
            }
            else
            {
                Console.WriteLine("Request input data " + RequestDataPrepare_tif_files + " failed.");
                return;
            }

            string pythonScript = name + @"\GCAM-CA-model\gcam-ca\samplepoint.py";
            //路径加引号, 以容空格; 以'\'结尾的路径在引号前再加一个'\', 否则该引号会被读作路径的一部分
            string pythonRun1 = "\"" + pythonPath + "\" \"" + pythonScript + "\" \"" + sampledata + "\\\" \"" + output + "\\\"";
            // The returned error text is not inspected. If the script writes no CSV, File.Copy
            // below throws, and Main passes that exception's message to onPostErrorInfo.
            ProcessUtil.executeCmd(pythonRun1);

            string ResponseDatasamplepoint_file = "samplepoint_file";
            // Each response follows the same order: fire the event, set the flag, MIME and body,
            // then call onResponseData. The body is the copy in the current data directory, not
            // the file in output.
            pContext.onFireEvent(SamplepointState, ResponseDatasamplepoint_file);
            pContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
            pContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);
            string responseBodyPath1 = System.IO.Path.GetFullPath(name + @"\GCAM-CA-model\output\samplepoint.csv");
            string outPath1 = pContext.getCurrentDataDirectory() + @"\samplepoint.csv";
            // File.Copy without the overwrite argument throws if a file of that name is already in
            // the current data directory.
            System.IO.File.Copy(responseBodyPath1, outPath1);
            System.Threading.Thread.Sleep(500);
            pContext.setResponseDataBody(outPath1);
            pContext.onResponseData(SamplepointState, ResponseDatasamplepoint_file);

            string landuse2010statistic = "landuse2010statistic";
            pContext.onFireEvent(SamplepointState, landuse2010statistic);
            pContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
            pContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);
            string responseBodyPath2 = System.IO.Path.GetFullPath(name + @"\GCAM-CA-model\output\landuse2010statistic.csv");
            string outPath2 = pContext.getCurrentDataDirectory() + @"\landuse2010statistic.csv";
            System.IO.File.Copy(responseBodyPath2, outPath2);
            System.Threading.Thread.Sleep(500);
            pContext.setResponseDataBody(outPath2);
            pContext.onResponseData(SamplepointState, landuse2010statistic);
            pContext.onLeaveState(SamplepointState);


            //trainANN.py
            string trainANNState = "trainANN";
            pContext.onEnterState(trainANNState);
            string pythonScript2 = name + @"\GCAM-CA-model\gcam-ca\trainANN.py";
            string pythonRun = "\"" + pythonPath + "\" \"" + pythonScript2 + "\" \"" + sampledata + "\\\" \"" + output + "\\\"";
            // This stage makes no new request; it reuses the sampledata and output folders of the
            // previous stage.
            ProcessUtil.executeCmd(pythonRun);

            string ResponseDatatrain_model = "train_model";
            pContext.onFireEvent(trainANNState, ResponseDatatrain_model);
            pContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
            pContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);

            string responseBodyPath = System.IO.Path.GetFullPath(name + @"\GCAM-CA-model\output\train_model.m");
            string outPath = pContext.getCurrentDataDirectory() + @"\train_model.m";
            System.IO.File.Copy(responseBodyPath, outPath);

            pContext.setResponseDataBody(outPath);
            pContext.onResponseData(trainANNState, ResponseDatatrain_model);
            pContext.onLeaveState(trainANNState);


            string specialization = "specialization";
            pContext.onEnterState(specialization);
            string ChangeGCAM = "changegcam";
            pContext.onFireEvent(specialization, ChangeGCAM);
            pContext.onRequestData(specialization, ChangeGCAM);
            string ChangeGCAMFile = "";
            string newChangeGCAMFile = "";

            // An OK XML-flagged body replaces sampledata\BAUchangeGCAM.csv, overwriting any
            // earlier copy. An OK ZIP body is accepted but copies nothing, so the script uses
            // whatever BAUchangeGCAM.csv sampledata already holds. Other MIME types and failed
            // requests end the run.
            if (pContext.getRequestDataFlag() == ERequestResponseDataFlag.ERDF_OK)
            {
                if (pContext.getRequestDataMIME() == ERequestResponseDataMIME.ERDM_XML_FILE)
                {
                    ChangeGCAMFile = pContext.getRequestDataBody();
                    newChangeGCAMFile = name + @"\GCAM-CA-model\sampledata\BAUchangeGCAM.csv";
                    // A missing source file is only reported, and the stage continues with any
                    // existing BAUchangeGCAM.csv.
                    if (System.IO.File.Exists(ChangeGCAMFile))
                    {
                        System.IO.File.Copy(ChangeGCAMFile, newChangeGCAMFile, true);
                    }
                    else
                    {
                        Console.WriteLine("Copy file failed.");
                    }

                }
                else if (pContext.getRequestDataMIME() != ERequestResponseDataMIME.ERDM_ZIP_FILE)
                {
                    Console.WriteLine("Can not support this format.");
                    return;
                }
            }
            else
            {
                Console.WriteLine("Request input data " + ChangeGCAM + " failed.");
                return;
            }

            string pythonScript3 = name + @"\GCAM-CA-model\gcam-ca\specialization.py";
            string pythonRun3 = "\"" + pythonPath + "\" \"" + pythonScript3 + "\" \"" + sampledata + "\\\" \"" + output + "\\\"";
            ProcessUtil.executeCmd(pythonRun3);

            string outPutTIF = "output_tif";
            pContext.onFireEvent(specialization, outPutTIF);
            pContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_OK);
            pContext.setResponseDataMIME(ERequestResponseDataMIME.ERDM_XML_FILE);
            System.Threading.Thread.Sleep(500);
            // Packs output\tif into tif.zip, which lands in the output folder because that folder
            // is the archiver's working directory. If no archiver is registered, CompressRar
            // returns without creating it, and the copy below needs a tif.zip already present
            // there.
            ZipUtil.CompressRar(output + @"\tif", output, "tif.zip");
            string responseBodyPath3 = System.IO.Path.GetFullPath(name + @"\GCAM-CA-model\output\tif.zip");
            string outPath3 = pContext.getCurrentDataDirectory() + @"\tif.zip";
            System.IO.File.Copy(responseBodyPath3, outPath3);
            pContext.setResponseDataBody(outPath3);
            pContext.onResponseData(specialization, outPutTIF);
            pContext.onLeaveState(specialization);

            pContext.onFinalize();
        }

        /// <summary>
        /// Copies every file and subfolder of fromDir into toDir recursively, creating folders as
        /// needed and overwriting same-named files. Files found only in toDir are left in place.
        /// </summary>
        public static void CopyDir(string fromDir, string toDir)
        {
            if (!System.IO.Directory.Exists(fromDir))
                return;
            if (!System.IO.Directory.Exists(toDir))
            {
                System.IO.Directory.CreateDirectory(toDir);
            }
            string[] files = System.IO.Directory.GetFiles(fromDir);
            foreach (string fromFileName in files)
            {
                string fileName = System.IO.Path.GetFileName(fromFileName);
                string toFileName = System.IO.Path.Combine(toDir, fileName);
                System.IO.File.Copy(fromFileName, toFileName, true);
            }

            string[] fromDirs = System.IO.Directory.GetDirectories(fromDir);
            foreach (string fromDirName in fromDirs)
            {
                string dirName = System.IO.Path.GetFileName(fromDirName);
                string toDirName = System.IO.Path.Combine(toDir, dirName);
                program.CopyDir(fromDirName, toDirName);
            }
        }
        static void Main(string[] args)
        {
            // The three container-supplied arguments go unchanged to onInitialize; with fewer, the
            // program prints a message and stops before any context exists.
            if (args.Length < 3)
            {
                System.Console.WriteLine("Please run in model container.");
                return;
            }
            ELVATIA.Model.ModelServiceContext context = new ELVATIA.Model.ModelServiceContext();
            ELVATIA.Model.ModelDataHandler dataHandler = new ELVATIA.Model.ModelDataHandler(context);
            Guid identifier = context.onInitialize(args[0], args[1], args[2]);
            // An empty Guid means initialization failed, so the context is finalized without
            // running the model.
            if (identifier == Guid.Empty)
            {
                System.Console.WriteLine("Init failed.");
                context.onFinalize();
                return;
            }
            try
            {
                program.runModel(context, dataHandler);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the container; the context is finalized
                // afterwards.
                context.onPostErrorInfo(ex.Message);
            }
            context.onFinalize();
        }
    }
}
