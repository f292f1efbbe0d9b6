/*
 * Buyer details and a free-text note stored for one order, reusing the invoice Buyer type.
 */
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.GuestInfo
{
    class GuestData
    {
        public Buyer Buyer { get; set; }
        public string Note { get; set; }
    }
}
