/*
 * Holds the error body the fiscal service sends with a failed HTTP response; Send throws its
 * statusCode and message.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO
{
    internal class ErrorMessage
    {
        public int statusCode { get; set; }
        public object messageCode { get; set; }
        public string message { get; set; }
        public object details { get; set; }
    }
}
