/*
 * Contract for building fiscal requests: a cheque from a cheque task, a full refund, and a
 * correction from a refund task plus cheque data.
 */
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    internal interface IChequeRequestFactory
    {
        ChequeRequest GetChequeRequest(ChequeTask task);
        FullRefundRequest GetFullRefundRequest();
        ChequeRequest GetCommonCorrectionRequest(ChequeTask refundTask, ChequeContainer externalData);
    }
}
