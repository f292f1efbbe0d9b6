/*
 * Pairs a front cheque payment with a flag that marks it as cash or card.
 */
using Resto.Front.Api.Data.Device.Tasks;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    internal class ChequePaymentMapper
    {
        public ChequePayment Payment { get; set; }
        public bool IsCash { get; set; }
    }
}
