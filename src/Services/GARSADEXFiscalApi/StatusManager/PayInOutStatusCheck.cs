/*
 * Waits after a pay-in or pay-out until the fiscal service reports that it has finished processing
 * it. Only a result still marked Pending is polled. The status is requested about once a second
 * for up to sixty seconds, and a request that throws counts as not yet ready rather than ending
 * the wait. If time runs out, a DeviceException with the registration-timeout message is raised.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Deposit;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager
{
    internal class PayInOutStatusCheck : IPayInOutStatusCheck
    {
        private const string PendingStatus = "Pending";
        private readonly IVGEfiscalApi _efiscalApi;
        private readonly TimeSpan _statusCheckTimeout = TimeSpan.FromSeconds(60);
        private readonly TimeSpan _statusCheckInterval = TimeSpan.FromSeconds(1);
        
        public PayInOutStatusCheck(IVGEfiscalApi efiscalApi)
        {
            _efiscalApi = efiscalApi;
        }

        public void CheckDepositStatus(PayInOutResult payInOutResult)
        {
            if (payInOutResult.RegistrationStatus != PendingStatus)
            { 
                return;
            }
            
            PluginContext.Log.StartMethod();
            
            var stopWatch = Stopwatch.StartNew();
            do
            {
                var garsadexStatus = TryGetStatus();
                // Ready means an empty queue with neither initial-deposit flag set; the null that
                // a failed request returns never matches.
                if (garsadexStatus != null
                    && garsadexStatus.EfiQueueSize == 0
                    && !garsadexStatus.RequireInitialDeposit
                    && !garsadexStatus.AllowedInitialDeposit)
                {
                    PluginContext.Log.FinishMethod();
                    return;
                }
                // The elapsed time is checked after the sleep, so roughly sixty polls run before
                // the timeout, for example the first at 0s and the last near 59s.
                Thread.Sleep(_statusCheckInterval);
            }
            while (stopWatch.Elapsed < _statusCheckTimeout);
            
            throw new DeviceException(Errors.DepositRegistrationTimeout);
        }

        private Status TryGetStatus()
        {
            try
            {
                var result = _efiscalApi.GetStatus();
                PluginContext.Log.DebugInfo("GARSADEX status", (result.EfiQueueSize, result.RequireInitialDeposit, result.AllowedInitialDeposit));
                return result;
            }
            catch (Exception e)
            {
                PluginContext.Log.DebugWarn("Deposit status check failed, retrying", e.Message);
                return null;
            }
        }
    }
}
