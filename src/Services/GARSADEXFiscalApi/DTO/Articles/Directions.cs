/*
 * Sort direction codes for article queries: plus is ascending, minus descending.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles
{
    internal static class Directions
    {
        public const string ASC = "+";
        public const string DESC = "-";
    }
}
