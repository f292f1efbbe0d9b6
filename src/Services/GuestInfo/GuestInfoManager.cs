using System;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.Data.Payments;
using System.Linq;

namespace Resto.Front.Api.MivoFen.Services.GuestInfo;

/// <summary>
/// Stores buyer details per order as JSON custom data under "GARSADEX_guest_" plus the order id.
/// </summary>
class GuestInfoManager : IGuestInfoManager
{
    private const string GuestInfoPrefix = "GARSADEX_guest_";
    
    private static string CustomDataKey(Guid orderId) => $"{GuestInfoPrefix}{orderId}";
    
    private VGSettings _settings;
        
    public GuestInfoManager(IVGFRFactory factory)
    {
        factory.OnSettingsChanged += OnSettingsChanged;
    }
    
    private void OnSettingsChanged(VGSettings newSettings)
    {
        _settings = newSettings;
    }

    public void AddOrUpdateGuestInfo(Guid orderId, GuestData data)
    {
        var serialized = JsonConvert.SerializeObject(data);
        PluginContext.Operations.AddOrUpdateCustomData(CustomDataKey(orderId), serialized);
    }

    public void RemoveGuestInfo(Guid orderId)
    {
        PluginContext.Operations.TryRemoveCustomData(CustomDataKey(orderId));
    }
    
    /// <param name="orderId">The order unique identifier, used when the useCustomGuestInfoWindow setting is true</param>
    /// <param name="task">Cheque task to take the guest info from by default or when useCustomGuestInfoWindow setting is false</param>
    public GuestData GetGuestInfo(Guid orderId, ChequeTask task = null)
    {
        // Until settings arrive _settings is null and this line throws; a missing or false setting
        // reads the buyer from the order or task.
        if (_settings.UseCustomGuestInfoWindow?.Value != true)
            return FromAPI(task);

        return FromCustomWindow(orderId);
    }
    
    public bool GuestInfoExists(Guid orderId)
    {
        // Empty order id never has stored data.
        if (orderId == Guid.Empty)
            return false;
            
        var data = PluginContext.Operations.TryGetCustomData(CustomDataKey(orderId));

        return data != null;
    }

    private GuestData FromCustomWindow(Guid orderId)
    {
        var data = PluginContext.Operations.TryGetCustomData(CustomDataKey(orderId));

        // Returns null when nothing is stored or the JSON cannot be read.
        return data?.TryDeserialize<GuestData>();
    }

    /// <summary>
    /// Takes the buyer info from the order's payments or from the cheque task.
    ///
    /// 1. When the order has been paid with a credit payment, the counteragent user of that payment is used as the buyer.
    ///
    /// 2. Otherwise the buyer is taken from the CustomerDetailsInfo of the cheque task, when there is one.
    /// </summary>
    private GuestData FromAPI(ChequeTask task)
    {
        // Called with only an order id there is no task to read the buyer from.
        if (task is null)
            return null;

        // Check whether the order has been paid by credit payment with a counteragent.
        var orderWithCounteragent = PluginContext.Operations.TryGetOrderById(task.OrderId)
                                                 ?.Payments.FirstOrDefault(p =>
                                                     p.AdditionalData is CreditPaymentItemAdditionalData);

        // Get the counteragent's data when order payed with credit payment.
        if (orderWithCounteragent is not null)
            return FromSupplierData(task, orderWithCounteragent?.AdditionalData as CreditPaymentItemAdditionalData);

        // Get the counteragent's data from CustomerDetailsInfo when there is one, or null.
        else
            return FromTask(task);
    }

    private GuestData FromTask(ChequeTask task)
    {
        // Without customer details on the task no buyer is sent.
        if (task?.CustomerDetailsInfo is null)
            return null;

        return new GuestData
        {
            Buyer = new Buyer
            {
                IdType = ByerIdTypes.Tin,
                IdNumber = task.CustomerDetailsInfo.Code,
                Name = task.CustomerDetailsInfo.Name,
                Address = task.CustomerDetailsInfo.Address
            }
        };
    }

    private GuestData FromSupplierData(ChequeTask task, CreditPaymentItemAdditionalData creditPaymentData)
    {
        // A credit payment whose counteragent cannot be found yields no buyer, without falling
        // back to the task.
        var counterAgent = PluginContext.Operations.TryGetUserById(creditPaymentData.CounteragentUserId);
            
        if (counterAgent is null)
            return null;
            
        return new GuestData
        {
            Buyer = new Buyer
            {
                IdType = ByerIdTypes.Tin,
                IdNumber = counterAgent.TaxpayerId,
                Name = counterAgent.Name
            }
        };
    }
}
