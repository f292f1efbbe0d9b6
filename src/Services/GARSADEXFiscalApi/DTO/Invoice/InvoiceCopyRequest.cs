/*
 * Body for requesting an invoice copy. Unlike the other request bodies, print defaults to true.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

sealed class InvoiceCopyRequest
{
    public bool print { get; set; } = true;
}
