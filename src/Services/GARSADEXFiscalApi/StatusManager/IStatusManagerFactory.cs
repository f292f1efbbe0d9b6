/*
 * Declares a factory that hands out IStatusManager instances, with or without an autoStart flag,
 * and is told when VGSettings change.
 */
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager
{
    internal interface IStatusManagerFactory
    {
        IStatusManager GetStatusManager(bool autoStart);
        IStatusManager GetStatusManager();
        void OnSettingsChanged(VGSettings newSettings);
    }
}
