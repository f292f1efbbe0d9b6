using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Devices;

namespace Resto.Front.Api.MivoFen.VGFiscalRegister.Factory
{
    /// <summary>
    /// The front's cash register factory, plus what the plug-in's services read from it: the
    /// latest register, its device id and tax items, and its settings changes.
    /// </summary>
    internal interface IVGFRFactory : ICashRegisterFactory
    {
        VGEfiscalRegister VGEfiscalRegister { get; }
        Guid DeviceId { get; }
        IEnumerable<FiscalRegisterTaxItem> TaxItems { get; }
        event Action<VGSettings> OnSettingsChanged;
    }
}
