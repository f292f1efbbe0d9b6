/*
 * Chooses how status is fetched, using the settings last passed to OnSettingsChanged. When
 * autostart is on, it returns a VGAppStarter that can launch the service app; otherwise it returns
 * a StatusReceiver that only queries the service. Settings must arrive before the parameterless
 * overload, or the other overload with true, is called, because _settings starts out null.
 */
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager
{
    internal class StatusManagerFactory : IStatusManagerFactory
    {
        private readonly IVGEfiscalApi _efiscalApi;
        private VGSettings _settings;

        public StatusManagerFactory(IVGEfiscalApi efiscalApi)
        {
            _efiscalApi = efiscalApi;
        }
        
        public IStatusManager GetStatusManager()
        {
            return GetStatusManager(_settings.AutorunVGApp.Value);
        }

        public IStatusManager GetStatusManager(bool autoStart)
        {
            if (autoStart)
            {
                return new VGAppStarter(_efiscalApi, _settings.VGStartPath.Value, (int) _settings.VGStartTimeoutS.Value.Value);
            }
            else
            {
                return new StatusReceiver(_efiscalApi);
            }
        }

        public void OnSettingsChanged(VGSettings newSettings)
        {
            _settings = newSettings;
        }
    }
}
