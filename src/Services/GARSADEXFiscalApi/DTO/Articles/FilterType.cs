/*
 * Text values naming how filter conditions combine: OR or AND.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles
{
    internal static class FilterType
    {
        public const string Or = "OR";
        public const string And = "AND";
    }
}
