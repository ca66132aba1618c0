/*
 * Runs the StarsModel through ContainerRun on a three-row gdp CSV and four placeholder shapefile
 * parts. With all five inputs given, it checks the model's three result files; with one input left
 * out, it checks that the model stops without responding but still finalizes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace BackEnd.Tests
{
    public class StarsModelTests
    {
        private static ContainerRun RunStars(params string[] events)
        {
            // The dictionary is filled only after it is handed to the run, and Run is called only
            // once all entries are in.
            Dictionary<string, string> inputs = new Dictionary<string, string>();
            ContainerRun run = new ContainerRun(inputs);
            string[] files = { "JS.dbf", "JS.csv", "JS.shx", "JS.shp", "JS.shp.xml" };
            string[] names = { "stars_dbf", "stars_csv", "stars_shx", "stars_shp", "stars_xml" };
            for (int i = 0; i < files.Length; i++)
            {
                // Every file is written, but only the names listed in events become inputs, so a
                // left-out name leaves its file on disk with no request value.
                File.WriteAllText(run.Input(files[i]), files[i] == "JS.csv" ? "id,gdp\n1,10\n2,20\n3,60\n" : files[i]);
                if (events.Contains(names[i]))
                    inputs[names[i]] = "RAW|FILE:" + run.Input(files[i]);
            }
            run.Run("StarsModel");
            return run;
        }

        [Fact]
        public void RunsTheStarsCoreOnItsInputsAndRespondsWithItsThreeResults()
        {
            ContainerRun run = RunStars("stars_dbf", "stars_csv", "stars_shx", "stars_shp", "stars_xml");

            List<string[]> responses = run.Responses();
            Assert.Equal(new[] { "stars_allLag", "stars_allX", "stars_pic_tab" }, responses.Select(r => r[1]));
            Assert.All(responses, r => Assert.Equal(new[] { "StarsModelState_step1", "OK", "RAW|FILE" }, new[] { r[0], r[2], r[3] }));
            // Each expected lag equals the mean of the other two rows' gdp, e.g. row 1: (20 + 60)
            // / 2 = 40, row 3: (10 + 20) / 2 = 15.
            Assert.Equal("40\n35\n15\n", File.ReadAllText(responses[0][4]));
            Assert.Equal("10\n20\n60\n", File.ReadAllText(responses[1][4]));
            Assert.Equal("row\tx\tlag\n1\t10\t40\n2\t20\t35\n3\t60\t15\n", File.ReadAllText(responses[2][4]));
        }

        [Fact]
        public void StopsWithoutResponseWhenAnInputIsMissingAndStillFinalizes()
        {
            ContainerRun run = RunStars("stars_dbf", "stars_csv", "stars_shp", "stars_xml");

            Assert.Contains("Request input data stars_shx failed.", run.Output.ToString());
            Assert.Empty(run.Responses());
            Assert.Contains("{Finalize Notified}", run.Output.ToString());
        }
    }
}
