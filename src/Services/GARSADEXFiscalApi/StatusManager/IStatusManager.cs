/*
 * Contract for a component that returns the current Status.
 */
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager
{
    internal interface IStatusManager
    {
        Status GetStatus();
    }
}
