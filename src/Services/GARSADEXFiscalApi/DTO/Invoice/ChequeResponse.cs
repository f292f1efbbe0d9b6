/*
 * Issued invoice as the API returns it. It holds ids and numbers, the issue time, a verification
 * URL and QR code, the total, the iic and registration fields, a per-label tax breakdown, business
 * and location details, and receipt images in up to three formats.
 */
using System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice
{
    sealed class ChequeResponse
    {
        public Guid uuid { get; set; }
        public string businessUnitCode { get; set; }
        public string tcrCode { get; set; }
        public int invoiceId { get; set; }
        public int invoiceOrdNumber { get; set; }
        public string invoiceNumber { get; set; }
        public string invoiceInternalNumber { get; set; }
        public DateTime issuedAt { get; set; }
        public string verificationUrl { get; set; }
        public string verificationQRCode { get; set; }
        public decimal totalAmount { get; set; }
        public string iic { get; set; }
        public string registrationFic { get; set; }
        public string registrationStatus { get; set; }
        /// <summary>
        /// Typed as object, so any JSON value the API sends, including null, deserializes here.
        /// </summary>
        public object registrationError { get; set; }
        public Taxitem[] taxItems { get; set; }
        public string businessName { get; set; }
        public string businessAddress { get; set; }
        public string businessCity { get; set; }
        public string locationName { get; set; }
        public string locationAddress { get; set; }
        public string locationCity { get; set; }
        public string tin { get; set; }
        public string vatId { get; set; }
        public object invoiceImagePngBase64 { get; set; }
        public object invoiceImagePdfBase64 { get; set; }
        public object invoiceImageHtml { get; set; }
    }

    /// <summary>
    /// One tax group of the invoice: its label, the total without tax, the rate and the tax amount.
    /// </summary>
    public class Taxitem
    {
        public string label { get; set; }
        public decimal totalAmountWithoutTax { get; set; }
        public decimal taxRate { get; set; }
        public decimal taxAmount { get; set; }
    }
}
