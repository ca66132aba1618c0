/*
 * Tests ModelDataHandler with this process acting as the model. Each test fills the inputs
 * dictionary, serves the container on a background thread, connects a ModelServiceContext to it
 * and then reads the container's printed responses through ContainerRun. Inputs are written as
 * zips, text or UdxDataset XML into the run's input directory before Connect. The response style
 * comes from the content of data_style.txt in the base directory, which the constructor deletes
 * and the tests write and delete around their calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ELVATIA.Data;
using ELVATIA.Model;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// This process plays the model: ModelServiceContext connects to the container stand-in served in
    /// this process. Nothing here may reach onFinalize, which ends the process. One class, so that the
    /// response styles, set by data_style.txt beside the program, don't run at once.
    /// </summary>
    public class ModelDataHandlerTests
    {
        /// <summary>
        /// The mapping method name passed to each handler call. One call passes "" instead to take
        /// the path without a mapping.
        /// </summary>
        private const string Mapping = "UdxRawMapping.exe";
        /// <summary>
        /// The tests write "1" or "2" into this file to pick a response style, and delete it to get
        /// the default style.
        /// </summary>
        private static readonly string DataStyleFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data_style.txt");

        private readonly Dictionary<string, string> mInputs = new Dictionary<string, string>();
        private readonly ContainerRun mRun;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own context, handler,
        /// inputs and input directory.
        /// </summary>
        private readonly ModelServiceContext mContext = new ModelServiceContext();
        private readonly ModelDataHandler mHandler;

        public ModelDataHandlerTests()
        {
            mRun = new ContainerRun(mInputs);
            mHandler = new ModelDataHandler(mContext);
            // Clears a style file left by an earlier test so that every test starts in the default
            // style. File.Delete doesn't throw when the file is absent.
            File.Delete(DataStyleFile);
        }

        private void Connect()
        {
            // Serve blocks on a single connection, so it runs on a background thread while the
            // context's blocking calls on this thread wait for its replies.
            new Thread(mRun.Container.Serve) { IsBackground = true }.Start();
            // The container answers init with its mapping library and instance directories.
            mContext.onInitialize("127.0.0.1", mRun.Container.Port.ToString(), Guid.NewGuid().ToString());
            // Every later call in these tests names this same state.
            mContext.onEnterState("state");
        }

        private string WriteZip(string name, params string[] files)
        {
            using (ZipArchive zip = ZipFile.Open(mRun.Input(name), ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(file).Open()))
                        w.Write(file == "configure.udxcfg" ? Config(files.Where(f => f != file).ToArray()) : "content of " + file);
                }
            }
            return mRun.Input(name);
        }

        private static string Config(string[] files)
        {
            // For example, {"rain.txt"} gives <UDXZip><FileName count="1"><Add
            // value="rain.txt"/></FileName></UDXZip>.
            return "<UDXZip><FileName count=\"" + files.Length + "\">" + string.Concat(files.Select(f => "<Add value=\"" + f + "\"/>")) + "</FileName></UDXZip>";
        }

        private string[] LastResponse()
        {
            // The most recent printed response, as state, event, flag, MIME and body.
            return mRun.Responses().Last();
        }

        private static UdxDataset LoadFile(string file)
        {
            UdxDataset dataset = new UdxDataset();
            dataset.LoadFromXmlFile(file);
            return dataset;
        }

        [Fact]
        public void RequestedDataIsMappedByItsMime()
        {
            mInputs["rain"] = "ZIP|FILE:" + WriteZip("rain.zip", "configure.udxcfg", "rain.txt");
            mInputs["roads"] = "ZIP|FILE:" + WriteZip("roads.zip", "configure.udxcfg", "roads.shp", "roads.shx", "roads.dbf");
            File.WriteAllText(mRun.Input("dem.tif"), "dem");
            mInputs["dem"] = "RAW|FILE:" + mRun.Input("dem.tif");
            UdxDataset udx = new UdxDataset();
            UdxKernelIntArray values = udx.addChildNode("values", EKernelType.EKT_INT_LIST).getKernel() as UdxKernelIntArray;
            values.addTypedValue(4);
            values.addTypedValue(5);
            udx.FormatToXmlFile(mRun.Input("values.xml"));
            mInputs["values"] = "XML|FILE:" + mRun.Input("values.xml");
            Connect();

            string rain = mHandler.doRequestEvent_MappingData("state", "rain", Mapping);
            // Backslashes are turned into '/' first so that GetFileName finds the name even in a
            // Windows-style path.
            Assert.Equal("rain.txt", Path.GetFileName(rain.Replace('\\', '/')));
            Assert.Equal("content of rain.txt", File.ReadAllText(rain));
            // Requesting again and running connectDataMappingMethod and conductUDXMapping by hand
            // must give the same path as the one-call form above.
            mContext.onRequestData("state", "rain");
            mHandler.connectDataMappingMethod(Mapping);
            Assert.True(mHandler.conductUDXMapping("rain.txt"));
            Assert.Equal(rain, mHandler.getRealResultSaveName());

            mContext.onFireEvent("state", "roads");
            // The roads data is mapped twice, and each pass must again leave all three parts,
            // renamed to network, in the current data directory.
            for (int run = 0; run < 2; run++)
            {
                mContext.onRequestData("state", "roads");
                mHandler.connectDataMappingMethod(Mapping);
                Assert.True(mHandler.conductUDXMapping("network.shp"));
                foreach (string suffix in new[] { ".shp", ".shx", ".dbf" })
                    Assert.Equal("content of roads" + suffix, File.ReadAllText(mContext.getCurrentDataDirectory() + "network" + suffix));
            }

            // A RAW|FILE input comes back as the very path the container served.
            Assert.Equal(mRun.Input("dem.tif"), mHandler.doRequestEvent_MappingData("state", "dem", Mapping));

            // The two-int dataset written above must come out as a .raw file with one value per
            // line.
            string raw = mHandler.doRequestEvent_MappingData("state", "values", Mapping);
            Assert.EndsWith("values.raw", raw);
            Assert.Equal("4\n5\n", File.ReadAllText(raw));
        }

        [Fact]
        public void ResultDataIsRespondedInTheStyleBesideTheProgram()
        {
            Connect();
            string result = mRun.Input("result.txt");
            File.WriteAllText(result, "a b\nc");
            try
            {
                // With NOTREADY set, the response carries that flag instead of data.
                mContext.setResponseDataFlag(ERequestResponseDataFlag.ERDF_NOTREADY);
                mContext.onResponseData("state", "later");
                Assert.Equal(new[] { "later", "NOTREADY" }, LastResponse().Skip(1).Take(2));

                // With no style file, the result is zipped together with a configure.udxcfg.
                mHandler.doResponseData_MappingData("state", "zipped", result, Mapping);
                Assert.Equal(new[] { "zipped", "OK", "ZIP|FILE" }, LastResponse().Skip(1).Take(3));
                using (ZipArchive zip = ZipFile.OpenRead(LastResponse()[4]))
                    Assert.Equal(new[] { "configure.udxcfg", "result.txt" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));

                // Style "1" maps the text to a dataset whose first node is a string list with one
                // item per line.
                File.WriteAllText(DataStyleFile, "1");
                mHandler.doResponseData_MappingData("state", "mapped", result, Mapping);
                Assert.Equal(new[] { "mapped", "OK", "XML|FILE" }, LastResponse().Skip(1).Take(3));
                UdxKernelStringArray lines = LoadFile(LastResponse()[4]).getChildNode(0).getKernel() as UdxKernelStringArray;
                Assert.Equal(new[] { "a b", "c" }, new[] { lines.getTypedValueByIndex(0), lines.getTypedValueByIndex(1) });

                // Style "2" responds with the file's own path as RAW|FILE. A file that doesn't
                // exist gives an ERROR flag instead.
                File.WriteAllText(DataStyleFile, "2");
                mHandler.doResponseData_MappingData("state", "path", result, Mapping);
                Assert.Equal(new[] { "path", "OK", "RAW|FILE", result }, LastResponse().Skip(1));
                mHandler.doResponseData_MappingData("state", "missing", mRun.Input("missing.txt"), Mapping);
                Assert.Equal(new[] { "missing", "ERROR" }, LastResponse().Skip(1).Take(2));

                File.Delete(DataStyleFile);
                File.WriteAllText(mRun.Input("result.csv"), "a,b");
                // With no mapping method, the body lists both result files in the input directory
                // joined by ';'. They are sorted before comparing because their order isn't fixed.
                mHandler.doResponseData_MappingData("state", "raw", result, "");
                Assert.Equal(new[] { "raw", "OK", "RAW|FILE" }, LastResponse().Skip(1).Take(3));
                Assert.Equal(new[] { mRun.Input("result.csv"), result }, LastResponse()[4].Split(';').OrderBy(f => f, StringComparer.Ordinal));
            }
            finally
            {
                // Deleted even when an assertion fails, so later tests don't inherit a style.
                File.Delete(DataStyleFile);
            }
        }

        [Fact]
        public void RequestedUdxIsReadFromAFileAndAStream()
        {
            UdxDataset count = new UdxDataset();
            (count.addChildNode("count", EKernelType.EKT_INT).getKernel() as UdxKernelIntValue).setTypedValue(12);
            count.FormatToXmlFile(mRun.Input("count.xml"));
            mInputs["count"] = "XML|FILE:" + mRun.Input("count.xml");
            // a stream longer than one read, whose text holds brackets and braces
            UdxDataset rates = new UdxDataset();
            UdxKernelRealArray values = rates.addChildNode("rates", EKernelType.EKT_REAL_LIST).getKernel() as UdxKernelRealArray;
            List<double> expected = Enumerable.Range(0, 1000).Select(i => i * 0.25).ToList();
            expected.ForEach(v => values.addTypedValue(v));
            (rates.addChildNode("note", EKernelType.EKT_STRING).getKernel() as UdxKernelStringValue).setTypedValue("[daily] {mm}");
            // The dataset is written as one line of XML so that the stream case can send it as
            // text.
            File.WriteAllText(mRun.Input("rates.xml"), rates.FormatToXmlStream());
            // XML|STREAM makes the container send the file's content instead of its path.
            mInputs["rates"] = "XML|STREAM:" + mRun.Input("rates.xml");
            Connect();

            UdxDataset dataset = mHandler.doRequestEvent_GetUDX("state", "count");
            Assert.Equal(12, (dataset.getChildNode(0).getKernel() as UdxKernelIntValue).getTypedValue());
            int value = 0;
            // The typed getter reads from the dataset returned by the most recent request.
            Assert.True(mHandler.tryGetUdxIntValue(ref value));
            Assert.Equal(12, value);

            // Within fails the test after 30 s instead of hanging if reading this long reply, with
            // its brackets and braces, never completes.
            UdxDataset stream = ContainerRun.Within(() => mHandler.doRequestEvent_GetUDX("state", "rates"));
            Assert.Equal("[daily] {mm}", (stream.getChildNode(1).getKernel() as UdxKernelStringValue).getTypedValue());
            List<double> list = new List<double>();
            Assert.True(mHandler.tryGetUdxRealListValue(ref list));
            Assert.Equal(expected, list);

            // An event with no input gets an [ERROR] reply, after which the typed getter returns
            // false.
            mContext.onRequestData("state", "nothing");
            Assert.False(mHandler.tryGetUdxIntValue(ref value));
        }

        [Fact]
        public void ACallReturnsWhenTheContainerClosesTheConnection()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // ReadByte returns 0 at the message's '\0' terminator and -1 at end of stream,
                    // and both stop this loop. The reply is sent without a terminator and the
                    // connection is then closed.
                    while (stream.ReadByte() > 0) { }
                    byte[] reply = Encoding.Default.GetBytes("{Initialized}[lib][instance]");
                    stream.Write(reply, 0, reply.Length);
                }
                listener.Stop();
            });
            mContext.onInitialize("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), Guid.NewGuid().ToString());

            // onEnterState must return 0 once the connection is closed rather than wait for more
            // data. Within turns a hang into a failure.
            Assert.Equal(0, ContainerRun.Within(() => mContext.onEnterState("state")));
        }

        [Fact]
        public void UdxResultsAreRespondedAsAFileOrAStream()
        {
            Connect();
            UdxDataset dataset = new UdxDataset();
            (dataset.addChildNode("name", EKernelType.EKT_STRING).getKernel() as UdxKernelStringValue).setTypedValue("Nanjing");
            try
            {
                // The default style responds with XML|FILE, whose body is a file path that
                // LoadFile reads.
                mHandler.doResponseData_SimpleUDX("state", "total", 3.5, "total", EKernelType.EKT_REAL);
                Assert.Equal(new[] { "total", "OK", "XML|FILE" }, LastResponse().Skip(1).Take(3));
                Assert.Equal(3.5, (LoadFile(LastResponse()[4]).getChildNode(0).getKernel() as UdxKernelRealValue).getTypedValue());
                mHandler.doResponseData_UdxDataset("state", "city", dataset);
                Assert.Equal(new[] { "city", "OK", "XML|FILE" }, LastResponse().Skip(1).Take(3));
                Assert.Equal("Nanjing", (LoadFile(LastResponse()[4]).getChildNode(0).getKernel() as UdxKernelStringValue).getTypedValue());

                File.WriteAllText(DataStyleFile, "1");
                UdxDataset loaded = new UdxDataset();
                mHandler.doResponseData_SimpleUDX("state", "total", 3.5, "total", EKernelType.EKT_REAL);
                // Style "1" responds with XML|STREAM and the dataset's XML in the body itself.
                Assert.Equal("XML|STREAM", LastResponse()[3]);
                loaded.LoadFromXmlStream(LastResponse()[4]);
                mHandler.doResponseData_UdxDataset("state", "city", dataset);
                Assert.Equal("XML|STREAM", LastResponse()[3]);
                loaded.LoadFromXmlStream(LastResponse()[4]);
                // loaded received both streams and LoadFromXmlStream appends, so the real node is
                // child 0 and the city node is child 1.
                Assert.Equal(3.5, (loaded.getChildNode(0).getKernel() as UdxKernelRealValue).getTypedValue());
                Assert.Equal("Nanjing", (loaded.getChildNode(1).getKernel() as UdxKernelStringValue).getTypedValue());
            }
            finally
            {
                File.Delete(DataStyleFile);
            }
        }
    }
}
