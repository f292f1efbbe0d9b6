/*
 * Printer type and receipt layout sent to the API. String constants name the allowed values:
 * EscPos, Cpcl or System printers, and Slip or Invoice layouts.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System.Settings.Printer
{
    class PrinterSettings
    {
        [JsonProperty("printerType")] public string PrinterType { get; set; }
        [JsonProperty("receiptLayout")] public string ReceiptLayout { get; set; }
    }

    /// <summary>
    /// Plain string constants, not an enum, so the PrinterSettings properties accept any string.
    /// </summary>
    class PrinterType
    {
        public const string EscPos = "EscPos";
        public const string Cpcl = "Cpcl";
        public const string System = "System";
    }

    class ReceiptLayout
    {
        public const string Slip = "Slip";
        public const string Invoice = "Invoice";
    }
}
