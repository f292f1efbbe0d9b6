using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FiscalService;
using FrontHost;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Devices;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.VGFiscalRegister;
using Xunit;

namespace Resto.Front.Api.MivoFen.Tests
{
    /// <summary>Cashier input for the front's number dialog, one line at a time.</summary>
    public sealed class LineQueue : TextReader
    {
        private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();
        public void Enqueue(string line) => _lines.Enqueue(line);
        public override string ReadLine() => _lines.TryDequeue(out var line) ? line : null;
    }

    /// <summary>
    /// One front per test process, as the plug-in's context and DI host are process-wide: the
    /// stand-in front with the example data file, a fresh data folder (so a fresh database) and a
    /// fiscal service stand-in on a free loopback port; the plug-in loaded and its register started.
    /// </summary>
    public sealed class FrontFixture : IDisposable
    {
        public const string ApiKey = "test-key";
        private readonly StringWriter _output = new StringWriter();
        private readonly StringWriter _printed = new StringWriter();
        private readonly List<FiscalServer> _servers = new List<FiscalServer>();

        public FrontFixture()
        {
            Environment.SetEnvironmentVariable("Logging__LogLevel__Default", "Warning");
            DataFolder = Path.Combine(Path.GetTempPath(), "front-tests-" + Guid.NewGuid().ToString("N"));
            Front = new FrontHost.Front(LoadData(), Input, TextWriter.Synchronized(_output));
            Fiscal = StartFiscalService();
            Front.Data.RegisterSettings["BaseUrl"] = Fiscal.Url;
            Front.Data.RegisterSettings["APIKey"] = ApiKey;
            Front.LoadPlugin();
            Front.CreateRegister();
        }

        private static string Bin => Path.GetDirectoryName(typeof(FrontFixture).Assembly.Location);
        public static string Root { get; } = FindRoot();
        public string DataFolder { get; }
        public LineQueue Input { get; } = new LineQueue();
        public FrontHost.Front Front { get; }
        public ICashRegister Register => Front.Register;
        public (FiscalServer Server, string Url) Fiscal { get; private set; }

        private static string FindRoot()
        {
            var dir = Bin;
            while (!File.Exists(Path.Combine(dir, "Resto.Front.Api.MivoFen.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The example data file, with the fixture's data folder and an open session.</summary>
        public FrontData LoadData()
        {
            var data = FrontData.Load(Path.Combine(Root, "stubs", "FrontHost", "front-data.json"));
            data.DataStorageDirectory = DataFolder;
            data.OpenSession = 1;
            return data;
        }

        /// <summary>Fresh orders (no payments, no fiscal cheques), keeping the register's settings.</summary>
        public void ResetOrders()
        {
            var data = LoadData();
            data.OpenSession = Front.Data.OpenSession;
            data.RegisterSettings = Front.Data.RegisterSettings;
            Front.Data = data;
        }

        public (FiscalServer, string) StartFiscalService(bool configured = true, bool offline = false)
        {
            var port = FreePort();
            var server = new FiscalServer(port, ApiKey, new[] { ("op101", "Ana Kovac") }, TextWriter.Synchronized(_printed))
            {
                Configured = configured,
                Offline = offline
            };
            server.Start();
            _servers.Add(server);
            return (server, $"http://127.0.0.1:{port}");
        }

        /// <summary>Points the register at a new fiscal service, as the front's settings screen would.</summary>
        public FiscalServer UseNewFiscalService(bool configured = true, bool offline = false)
        {
            Fiscal = StartFiscalService(configured, offline);
            Front.ChangeSetting("BaseUrl", Fiscal.Url);
            return Fiscal.Server;
        }

        /// <summary>What the front printed since the last call.</summary>
        public string TakeOutput() => Take(_output);

        /// <summary>What the fiscal service printed since the last call.</summary>
        public string TakePrinted() => Take(_printed);

        private static string Take(StringWriter writer)
        {
            lock (writer)
            {
                var text = writer.ToString();
                writer.GetStringBuilder().Clear();
                return text;
            }
        }

        /// <summary>The request and response the plug-in kept for an order's last sale.</summary>
        internal ChequeContainer Kept(Order order) =>
            JsonConvert.DeserializeObject<ChequeContainer>(Front.Operations.TryGetCustomData(VGEfiscalRegister.GetExternalDataKey(order.Id)));

        public CashRegisterResult Sale(int order, params (string, decimal)[] payments) =>
            Front.DoCheque(Front.OrderByNumber(order), false, payments);

        public void Dispose()
        {
            Front.UnloadPlugin();
            _servers.ForEach(s => s.Dispose());
        }

        /// <summary>Runs the stand-in front program in its own process with the given commands.</summary>
        public static string RunFrontProcess(string dataFile, string commands)
        {
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(Bin, "FrontHost.exe")}\" \"{dataFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(commands);
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), "the front did not quit");
                return output + error.Result;
            }
        }
    }

    [CollectionDefinition("front")]
    public class FrontCollection : ICollectionFixture<FrontFixture> { }
}
