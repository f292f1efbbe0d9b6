/*
 * Fetches the service status with one direct request and no start-up or retry logic, so any
 * failure reaches the caller.
 */
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager
{
    internal class StatusReceiver : IStatusManager
    {
        private readonly IVGEfiscalApi _efiscalApi;

        public StatusReceiver(IVGEfiscalApi efiscalApi)
        {
            _efiscalApi = efiscalApi;
        }
        
        public Status GetStatus()
        {
            return _efiscalApi.GetStatus();
        }
    }
}
