/*
 * Exercises the plug-in's cash register against the shared front host in `FrontFixture`: its
 * registration at start, culture switching, starting and stopping against configured, unreachable
 * and auto-started fiscal services, and its pay-in, pay-out, report and session jobs. Every test
 * works on the one register and front held by the fixture, so each test that changes settings,
 * culture or the fiscal service restores them in a `finally` block or swaps in a fresh service.
 * That restoring keeps the next test from starting on a stopped register or a wrong base URL.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FrontHost;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.MivoFen.Resources;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.MivoFen.Tests
{
    /// <summary>The plug-in's start, the register's lifecycle and its cash operations.</summary>
    [Collection("front")]
    public class RegisterJobsTests
    {
        /// <summary>
        /// Shared host fixture, injected by xUnit through the "front" collection; its register,
        /// settings and fiscal service persist across tests.
        /// </summary>
        private readonly FrontFixture _f;
        private FrontHost.Front Front => _f.Front;

        public RegisterJobsTests(FrontFixture fixture) => _f = fixture;

        /// <summary>
        /// Current cash held by the register; `.Value` on the nullable sum throws if the register
        /// reports no cash sum.
        /// </summary>
        private decimal Cash => _f.Register.GetCashRegisterData().CashSum.Value;

        [Fact]
        public void ThePluginRegistersItsFactoryAndChequeTaskProcessor()
        {
            // `Assert.Single` fails unless exactly one factory was registered, and returns it for
            // the code check.
            var factory = Assert.Single(Front.Operations.CashRegisterFactories);
            Assert.Equal("VELVADOR eFiscal", factory.FactoryCode);
            Assert.Single(Front.Operations.ChequeTaskProcessors);
            // The register must already be running after plug-in start, before any test touches
            // it.
            Assert.Equal(State.Running, _f.Register.GetDeviceInfo().State);
        }

        [Fact]
        public void CultureChangesSetTheThreadCulturesFromTheFrontOrItsTerminal()
        {
            // Thread cultures are process-wide state, so the `finally` block returns them to en-US
            // for the other tests.
            try
            {
                Front.ChangeCulture("de-DE");
                Assert.Equal("de-DE", CultureInfo.CurrentCulture.Name);
                Assert.Equal("de-DE", CultureInfo.CurrentUICulture.Name);
                // With a null argument, `ChangeCulture` is expected to fall back to the front's
                // own data culture, fr-FR here.
                Front.Data.Culture = "fr-FR";
                Front.ChangeCulture(null);
                Assert.Equal("fr-FR", CultureInfo.CurrentUICulture.Name);
                // `DefaultThreadCurrentCulture` also shows that threads started later pick up the
                // culture, not just the current one.
                Assert.Equal("fr-FR", CultureInfo.DefaultThreadCurrentCulture.Name);
            }
            finally
            {
                Front.Data.Culture = "en-US";
                Front.ChangeCulture(null);
            }
        }

        [Fact]
        public void TheRegisterRunsOnlyOnAConfiguredReachableService()
        {
            // The service URL is kept so the `finally` block can point the register back at the
            // working service.
            var register = _f.Register;
            var url = _f.Fiscal.Url;
            try
            {
                // Stop then Start checks a full restart against a configured, reachable service.
                register.Stop();
                Assert.Equal(State.Stopped, register.GetDeviceInfo().State);
                register.Start();
                var info = register.GetDeviceInfo();
                Assert.Equal(State.Running, info.State);
                // `Assert.Same` checks reference identity: the device info exposes the front's
                // settings object itself.
                Assert.Same(Front.Settings, info.Settings);
                Assert.Equal("GarsaDexFiscal", register.GetCashRegisterStatus(new GetCashRegisterStatusTask()).StatusBarInfo);
                Assert.False(register.GetCashRegisterDriverParameters().IsBillTaskSupported);
                Assert.NotNull(register.GetQueryInfo());
                register.OpenDrawer(Front.Cashier, Front.ViewManager);
                // Opening the drawer through the register still leaves it reported as closed.
                Assert.False(register.IsDrawerOpened());

                // A fresh service left unconfigured must keep Start from reaching Running.
                _f.UseNewFiscalService(configured: false);
                register.Start();
                Assert.Equal(State.Stopped, register.GetDeviceInfo().State);

                // A free port has no listener, so the status request fails and the register stays
                // Stopped.
                Front.ChangeSetting("BaseUrl", "http://127.0.0.1:" + FrontFixture.FreePort());
                register.Start();
                Assert.Equal(State.Stopped, register.GetDeviceInfo().State);
                register.RemoveDevice();
            }
            finally
            {
                // Restoring the old URL and starting again leaves the register Running for later
                // tests.
                Front.ChangeSetting("BaseUrl", url);
                register.Start();
            }
        }

        [Fact]
        public void AutorunStartsTheServiceThroughTheStartCommandAndWaitsForIt()
        {
            // The environment variables set below are inherited by processes the register
            // launches, so the stub start script can see the port, key, pid file and log path.
            var port = FrontFixture.FreePort();
            var pidFile = Path.Combine(_f.DataFolder, "fiscal.pid");
            var appPidFile = Path.Combine(_f.DataFolder, "fiscal-app.pid");
            Environment.SetEnvironmentVariable("FISCAL_PORT", port.ToString());
            Environment.SetEnvironmentVariable("FISCAL_KEY", FrontFixture.ApiKey);
            Environment.SetEnvironmentVariable("FISCAL_PID", pidFile);
            Environment.SetEnvironmentVariable("FISCAL_LOG", Path.Combine(_f.DataFolder, "fiscal.log"));
            try
            {
                Front.ChangeSetting("BaseUrl", "http://127.0.0.1:" + port);
                Front.ChangeSetting("VGStartPath", Path.Combine(FrontFixture.Root, "stubs", "FiscalService", "start-fiscal-service.sh"));
                Front.ChangeSetting("AutorunVGApp", "true");
                _f.Register.Start();
                // With autorun on, Start runs the stub start command and waits until the service
                // answers on the chosen port.
                Assert.Equal(State.Running, _f.Register.GetDeviceInfo().State);

                // A start command that is the service app itself and keeps running: Start still returns.
                var appPort = FrontFixture.FreePort();
                var app = Path.Combine(_f.DataFolder, "fiscal-app.sh");
                // `exec` replaces the shell with the server process, so the pid written first is
                // the server's own, which the `finally` block kills.
                File.WriteAllText(app, $"#!/bin/sh\necho $$ > '{appPidFile}'\nexec mono '{typeof(FiscalService.FiscalServer).Assembly.Location}' --port {appPort} --key {FrontFixture.ApiKey}\n");
                // The written script needs the execute bit before it can be used as a start
                // command.
                Process.Start("chmod", $"+x '{app}'").WaitForExit();
                Front.ChangeSetting("BaseUrl", "http://127.0.0.1:" + appPort);
                Front.ChangeSetting("VGStartPath", app);
                // Run on a task with a 60 s cap, so a Start that blocks on the never-exiting
                // command fails the assertion instead of hanging the run; `Wait` returns false on
                // timeout.
                Assert.True(Task.Run(() => _f.Register.Start()).Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal(State.Running, _f.Register.GetDeviceInfo().State);

                // A start command that starts nothing: no status within the timeout.
                Front.ChangeSetting("BaseUrl", "http://127.0.0.1:" + FrontFixture.FreePort());
                // `/bin/true` exits at once and starts no listener; the 1 s timeout keeps the wait
                // for a status short before the register gives up as Stopped.
                Front.ChangeSetting("VGStartPath", "/bin/true");
                Front.ChangeSetting("VGStartTimeoutS", "1");
                _f.Register.Start();
                Assert.Equal(State.Stopped, _f.Register.GetDeviceInfo().State);
            }
            finally
            {
                // Kills any service processes still running from this test's pid files, then
                // resets autorun, the 20 s timeout and the URL before restarting on the shared
                // service.
                foreach (var file in new[] { pidFile, appPidFile }.Where(File.Exists))
                    Process.GetProcessById(int.Parse(File.ReadAllText(file).Trim())).Kill();
                Front.ChangeSetting("AutorunVGApp", "false");
                Front.ChangeSetting("VGStartTimeoutS", "20");
                Front.ChangeSetting("BaseUrl", _f.Fiscal.Url);
                _f.Register.Start();
            }
        }

        [Fact]
        public void APayInIsAwaitedUntilRegisteredAndARefusedOneLeavesTheCash()
        {
            // A fresh fiscal service isolates this test's deposits from earlier ones.
            _f.UseNewFiscalService();
            var before = Cash;
            // Start 100, pay in 50: `DoPayIn` returns only once the deposit is registered, so
            // `CashSum` is already 150.
            var result = _f.Register.DoPayIn(new PayInTask { Sum = 50m }, Front.Cashier, Front.ViewManager);
            Assert.Equal(before + 50m, result.CashSum);

            // A second pay-in on the same service is refused; the cash must stay at before + 50,
            // not + 60.
            var refused = Assert.Throws<DeviceException>(() => _f.Register.DoPayIn(new PayInTask { Sum = 10m }, Front.Cashier, Front.ViewManager));
            Assert.Contains("already registered", refused.Message);
            Assert.Equal(before + 50m, Cash);
        }

        [Fact]
        public void APayInThatStaysPendingTimesOut()
        {
            // An offline service leaves the deposit pending, so `DoPayIn` times out with the
            // resource message and the cash does not change.
            _f.UseNewFiscalService(offline: true);
            var before = Cash;
            var error = Assert.Throws<DeviceException>(() => _f.Register.DoPayIn(new PayInTask { Sum = 10m }, Front.Cashier, Front.ViewManager));
            Assert.Equal(Errors.DepositRegistrationTimeout, error.Message);
            Assert.Equal(before, Cash);
            // Switches back to an online service so later tests are not left with the offline one.
            _f.UseNewFiscalService();
        }

        [Fact]
        public void APayOutLowersTheCash()
        {
            _f.UseNewFiscalService();
            // Paying in 50 first makes sure the cash covers the 20 pay-out.
            _f.Register.DoPayIn(new PayInTask { Sum = 50m }, Front.Cashier, Front.ViewManager);
            var before = Cash;
            var result = _f.Register.DoPayOut(new PayOutTask { Sum = 20m }, Front.Cashier, Front.ViewManager);
            Assert.Equal(before - 20m, result.CashSum);
            // A pay-out of 1000 exceeds the cash and must throw while leaving the cash at before -
            // 20.
            Assert.Throws<DeviceException>(() => _f.Register.DoPayOut(new PayOutTask { Sum = 1000m }, Front.Cashier, Front.ViewManager));
            Assert.Equal(before - 20m, Cash);
        }

        [Fact]
        public void AnXReportPrintsTheFrontsMarkupOnTheReportPrinter()
        {
            // Drains earlier output so the check only sees what this report printed.
            _f.TakeOutput();
            _f.Register.DoXReport(new XReportTask(), Front.Cashier, Front.ViewManager);
            Assert.Contains("[report printer] X REPORT  session 1", _f.TakeOutput());
        }

        [Fact]
        public void SessionNumbersComeFromTheOpenSessionOrTheLastStoredOne()
        {
            try
            {
                // With an open session set to 5, opening a session reports that number.
                Front.Data.OpenSession = 5;
                var open = _f.Register.DoOpenSession(new OpenSessionTask(), Front.Cashier, Front.ViewManager);
                Assert.Equal(5, open.SessionNumber);

                Front.Data.OpenSession = null;
                // With no open session, the Z report gets 6 from the last stored number 5; no
                // sales gives zero income, and the cash matches what the open job reported.
                var z = _f.Register.DoZReport(null, new ZReportTask(), Front.Cashier, Front.ViewManager);
                Assert.Equal(6, z.SessionNumber);
                Assert.Equal(0m, z.TotalIncomeSum);
                Assert.Equal(open.CashSum, z.CashSum);
                var bill = _f.Register.DoBillCheque(new BillTask(), Front.ViewManager);
                Assert.Equal(6, bill.SessionNumber);
            }
            finally
            {
                // Puts the front back on session 1, which the X report test expects.
                Front.Data.OpenSession = 1;
            }
        }

        [Fact]
        public void ServiceErrorsBecomeDeviceExceptionsWithTheirStatusAndMessage()
        {
            try
            {
                // A wrong key makes the service reply 401; the plug-in-menu Copy action, driven by
                // the queued input "1", surfaces it as a `DeviceException` carrying that status
                // and the service's message.
                Front.ChangeSetting("APIKey", "wrong");
                _f.Input.Enqueue("1");
                var error = Assert.Throws<DeviceException>(() => Front.Press("Copy", null, Screen.PluginsMenu));
                Assert.Equal(401, error.ErrorCode);
                Assert.Equal("Missing or wrong API key", error.Message);
                // Reads keep the HTTP client's own failure.
                var read = Assert.Throws<AggregateException>(() => _f.Register.DoPayOut(new PayOutTask { Sum = 1m }, Front.Cashier, Front.ViewManager));
                Assert.IsType<HttpRequestException>(read.InnerException);
            }
            finally
            {
                Front.ChangeSetting("APIKey", FrontFixture.ApiKey);
            }
            // After the key is restored, entering "999" names something the service does not know,
            // so the same action fails with 404.
            _f.Input.Enqueue("999");
            var unknown = Assert.Throws<DeviceException>(() => Front.Press("Copy", null, Screen.PluginsMenu));
            Assert.Equal(404, unknown.ErrorCode);
        }
    }
}
