/*
 * Runs the front program as a separate process, the way a user starts it. Each run gets a data
 * file copied from the host's front-data.json and patched to point at a fresh temporary folder and
 * a local port. Commands go in as a script and the test reads the process's output. One test
 * checks that disposing the plug-in unregisters everything it added. The other shows that totals
 * written to the local database by one run are read back by a second run.
 */
using System;
using System.IO;
using FiscalService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Resto.Front.Api.MivoFen.Tests
{
    /// <summary>Plug-in start and stop and the local database across processes: the front program started as a user starts it.</summary>
    public class ProcessTests
    {
        private static string DataFile(string folder, int port)
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(FrontFixture.Root, "stubs", "FrontHost", "front-data.json")));
            data["dataStorageDirectory"] = folder;
            data["openSession"] = 7;
            data["registerSettings"]["BaseUrl"] = "http://127.0.0.1:" + port;
            data["registerSettings"]["APIKey"] = FrontFixture.ApiKey;
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "front-data.json");
            File.WriteAllText(path, data.ToString());
            return path;
        }

        [Fact]
        public void DisposingThePluginRemovesWhatItRegistered()
        {
            var folder = Path.Combine(Path.GetTempPath(), "front-process-" + Guid.NewGuid().ToString("N"));
            // No fiscal server listens on this port, and the script only turns a setting on, lists
            // the buttons and quits. The output must show the buyer button and, at the end, zero
            // factories, processors and buttons still registered.
            var output = FrontFixture.RunFrontProcess(DataFile(folder, FrontFixture.FreePort()), "set UseCustomGuestInfoWindow true\nbuttons\nquit\n");
            Assert.Contains("Buyer", output);
            Assert.Contains("plug-in loaded; register 'VG eFiscal' Stopped", output);
            Assert.Contains("plug-in disposed; registered factories 0, cheque task processors 0, buttons 0", output);
        }

        [Fact]
        public void TheDatabaseIsCreatedInTheDataFolderAndKeptAcrossRestarts()
        {
            var folder = Path.Combine(Path.GetTempPath(), "front-process-" + Guid.NewGuid().ToString("N"));
            var port = FrontFixture.FreePort();
            using (var fiscal = new FiscalServer(port, FrontFixture.ApiKey, new[] { ("op101", "Ana Kovac") }, TextWriter.Null))
            {
                fiscal.Start();
                var dataFile = DataFile(folder, port);
                // Paying 10 in cash for order 2 becomes document number 1. The database file must
                // then exist under the plug-in's own subfolder of the data folder.
                var first = FrontFixture.RunFrontProcess(dataFile, "sale 2 Cash 10\nquit\n");
                Assert.Contains("\"DocumentNumber\": 1", first);
                Assert.True(File.Exists(Path.Combine(folder, "Resto.Front.Api.MivoFen", "Resto.Front.Api.MivoFen.sdf")));

                // The second process makes no sale, so the cash sum of 5.00 (10 paid, 5 given
                // back), the income of 5.00 and session 7 can only come from the database the
                // first run left behind.
                var second = FrontFixture.RunFrontProcess(dataFile, "data\nquit\n");
                Assert.DoesNotContain("error", second);
                Assert.Contains("\"CashSum\": 5.00", second);
                Assert.Contains("\"TotalIncomeSum\": 5.00", second);
                Assert.Contains("\"SessionNumber\": 7", second);
            }
        }
    }
}
