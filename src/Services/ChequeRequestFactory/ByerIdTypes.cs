/*
 * String codes for buyer identification kinds in cheque requests; each value spells its constant's
 * name.
 */
namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    internal static class ByerIdTypes
    {
        public const string Tin = "Tin";
        public const string Id = "Id";
        public const string Pass = "Pass";
        public const string VAT = "VAT";
        public const string Tax = "Tax";
        public const string Soc = "Soc";
    }
}
