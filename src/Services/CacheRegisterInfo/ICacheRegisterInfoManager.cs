/*
 * Declares lookups that map a payment type, given as an IPaymentType or a ChequePaymentMapper, to
 * a GarsaDexPaymentType, and a product to its tax name and percent.
 */
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.MivoFen.Services.CacheRegisterInfo
{
    internal interface ICacheRegisterInfoManager
    {
        ChequeRequestFactory.GarsaDexPaymentType GetPaymentTypeInfo(IPaymentType paymentType);
        ChequeRequestFactory.GarsaDexPaymentType GetPaymentTypeInfo(ChequeRequestFactory.ChequePaymentMapper paymentType);
        (string TaxName, decimal TaxPercent) GetTaxInfo(IProduct product);
    }
}
