/*
 * Gets the service status, starting the service app first if the service does not answer. A first
 * request is tried. If it fails with an HTTP error, the start command runs and the status is
 * polled about once a second until a request succeeds or the timeout in seconds passes. If the
 * timeout passes, null is returned.
 */
using System;
using System.Net.Http;
using System.Threading;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager
{
    internal class VGAppStarter : IStatusManager
    {
        private const int retryTimeoutMs = 1000;
        
        private readonly IVGEfiscalApi _efiscalApi;
        private readonly string _command;
        private readonly int _timeout;
        
        public VGAppStarter(IVGEfiscalApi efiscalApi, string command, int timeout)
        {
            _efiscalApi = efiscalApi;
            _command = command;
            _timeout = timeout;
        }
        
        public Status GetStatus()
        {
            var vgState = TryGetVgState(() =>
            {
                PluginContext.Log.DebugWarn("Vg Efiscal app not started");
            });
            if (vgState != null)
            {
                return vgState;
            }
            
            _efiscalApi.StartVgApp(_command);
            var retryUntilTime = DateTime.Now.AddSeconds(_timeout);
            do
            {
                vgState = TryGetVgState(() => Thread.Sleep(retryTimeoutMs));
            }
            while (vgState == null && retryUntilTime > DateTime.Now);
            
            return vgState;            
        }

        private Status TryGetVgState(Action onHttpRequestException = null)
        {
            try
            {
                return _efiscalApi.GetStatus();
            }
            catch (Exception e) when (e.InnerException is HttpRequestException)
            {
                onHttpRequestException?.Invoke();
            }

            return null;
        }
    }
}
