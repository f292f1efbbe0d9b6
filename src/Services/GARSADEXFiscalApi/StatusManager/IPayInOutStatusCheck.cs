/*
 * Contract that checks the status of a deposit pay-in or pay-out result.
 */
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Deposit;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager
{
    internal interface IPayInOutStatusCheck
    {
        void CheckDepositStatus(PayInOutResult payInOutResult);
    }
}
