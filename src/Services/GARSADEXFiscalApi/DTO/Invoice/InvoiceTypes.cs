/*
 * String constants for the two invoice kinds, Invoice and Corrective.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice
{
    internal static class InvoiceTypes
    {
        public const string Invoice = "Invoice";
        public const string Corrective = "Corrective";
    }
}
