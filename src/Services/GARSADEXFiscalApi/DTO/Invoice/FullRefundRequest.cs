/*
 * Body for refunding a whole invoice. It has a print flag, an email, and the same Invoice layout
 * and Pdf image defaults as ChequeRequest.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice
{
    class FullRefundRequest
    {
        public bool print { get; set; }
        public string email { get; set; }
        public string receiptLayout { get; set; } = "Invoice";
        public string receiptImageFormat { get; set; } = "Pdf";
    }
}
