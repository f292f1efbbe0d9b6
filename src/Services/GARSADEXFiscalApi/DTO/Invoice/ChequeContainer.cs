/*
 * Pairs a cheque request with the response the API returned for it, so the two can be kept
 * together. The parameterless constructor leaves both null.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice
{
    class ChequeContainer
    {
        public ChequeContainer()
        {
            
        }
        
        public ChequeContainer(ChequeRequest request, ChequeResponse response)
        {
            Request = request;
            Response = response;
        }
        
        public ChequeRequest Request { get; set; }
        public ChequeResponse Response { get; set; }
    }
}
