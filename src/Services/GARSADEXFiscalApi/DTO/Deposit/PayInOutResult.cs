/*
 * Outcome of a pay-in or pay-out as the API returns it: business unit and register codes, deposit
 * type, who created it and when, the amount, and the registration status, code, error and time.
 */
using System;
using Newtonsoft.Json;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Deposit;

class PayInOutResult
{
    [JsonProperty("businessUnitCode")] 
    public string BusinessUnitCode { get; set; }
        
    [JsonProperty("tcrCode")] 
    public string TcrCode { get; set; }
        
    [JsonProperty("depositType")] 
    public string DepositType { get; set; }
        
    /// <summary>
    /// Nullable, so a null createdAt deserializes as null instead of failing.
    /// </summary>
    [JsonProperty("createdAt")] 
    public DateTime? CreatedAt { get; set; }
        
    [JsonProperty("createdBy")] 
    public string CreatedBy { get; set; }
        
    [JsonProperty("amount")] 
    public decimal Amount { get; set; }
        
    [JsonProperty("registrationStatus")] 
    public string RegistrationStatus { get; set; }
        
    [JsonProperty("registrationFcdc")] 
    public string RegistrationFcdc { get; set; }
        
    /// <summary>
    /// Typed as object, so Newtonsoft fills it with whatever JSON value arrives, including null.
    /// </summary>
    [JsonProperty("registrationError")] 
    public object RegistrationError { get; set; }
        
    [JsonProperty("registeredAt")] 
    public DateTime? RegisteredAt { get; set; }
        
    [JsonProperty("uuid")] 
    public string Uuid { get; set; }
}
