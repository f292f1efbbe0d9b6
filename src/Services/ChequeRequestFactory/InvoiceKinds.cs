/*
 * The two invoice kind codes, each value spelling its constant's name.
 */
namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    internal static class InvoiceKinds
    {
        public const string Cash = "Cash";
        public const string NonCash = "NonCash";
    }
}
