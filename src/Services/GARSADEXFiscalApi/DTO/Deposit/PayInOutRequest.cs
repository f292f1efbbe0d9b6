/*
 * Body for a cash pay-in or pay-out: the acting user's id and the amount, under camelCase JSON
 * names.
 */
using System;
using Newtonsoft.Json;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Deposit
{
    class PayInOutRequest
    {
        [JsonProperty("userUuid")]
        public Guid UserUuid { get; set; }
        
        [JsonProperty("amount")]
        public decimal Amount { get; set; }
    }
}
