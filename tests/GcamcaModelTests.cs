/*
 * Runs the model program registered as Gcam_ca_Model through ModelServiceContainer, with a zip of
 * two small tif entries and a change table as inputs, then checks what was printed. One test
 * serves the zip as ZIP|FILE and checks the four responses and their files. The other serves it as
 * RAW|FILE and expects a refusal and no responses.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace BackEnd.Tests
{
    public class GcamcaModelTests
    {
        private static ContainerRun RunGcamca(string tifMime)
        {
            Dictionary<string, string> inputs = new Dictionary<string, string>();
            // The container keeps this same dictionary, so entries added after it is built are
            // still seen when the model requests data.
            ContainerRun run = new ContainerRun(inputs);
            using (ZipArchive zip = ZipFile.Open(run.Input("tifs.zip"), ZipArchiveMode.Create))
            {
                using (Stream s = zip.CreateEntry("a.tif").Open()) s.Write(new byte[] { 1, 1, 2, 2, 3, 3, 1, 1 }, 0, 8);
                using (Stream s = zip.CreateEntry("b.tif").Open()) s.Write(new byte[] { 2, 2, 2, 2 }, 0, 4);
            }
            File.WriteAllText(run.Input("change.csv"), "region,change\nyear2020,1\nyear2030,2\n");
            // Each key is an event the model requests. The value is split at its first ':', which
            // falls after the MIME type even when the path holds a drive colon.
            inputs["Prepare_tif_files"] = tifMime + ":" + run.Input("tifs.zip");
            inputs["changegcam"] = "XML|FILE:" + run.Input("change.csv");
            run.Run("Gcam_ca_Model");
            return run;
        }

        [Fact]
        public void RunsThePythonModelOnTheTifsAndRespondsWithItsFourResults()
        {
            ContainerRun run = RunGcamca("ZIP|FILE");

            List<string[]> responses = run.Responses();
            // Responses() drops the leading "response" field, so each row is state, event, flag,
            // MIME and body, and r[1] is the event name.
            Assert.Equal(new[] { "samplepoint_file", "landuse2010statistic", "train_model", "output_tif" }, responses.Select(r => r[1]));
            Assert.All(responses, r => Assert.Equal(new[] { "OK", "XML|FILE" }, new[] { r[2], r[3] }));
            // The body of an XML|FILE response is a file path, so the file's content is read and
            // compared.
            Assert.Equal("tif,cell,landuse\na.tif,0,1\na.tif,4,3\nb.tif,0,2\n", File.ReadAllText(responses[0][4]));
            Assert.Equal("landuse,cells\n1,4\n2,6\n3,2\n", File.ReadAllText(responses[1][4]));
            Assert.Contains("share(2) = 0.333333;", File.ReadAllText(responses[2][4]));
            using (ZipArchive tifs = ZipFile.OpenRead(responses[3][4]))
            {
                // The entries are sorted because zip order isn't asserted. The two names match the
                // two rows written to change.csv.
                Assert.Equal(new[] { "year2020.tif", "year2030.tif" }, tifs.Entries.Select(e => e.FullName).OrderBy(n => n));
                using (Stream s = tifs.GetEntry("year2030.tif").Open())
                    Assert.Equal(1 + 2, s.ReadByte());
            }
        }

        [Fact]
        public void RefusesTifsThatAreNotZipped()
        {
            ContainerRun run = RunGcamca("RAW|FILE");

            // Output collects the model's console lines as well as the posted error, warning and
            // message lines, so this matches the text wherever it was printed.
            Assert.Contains("Can not support this format.", run.Output.ToString());
            Assert.Empty(run.Responses());
        }
    }
}
