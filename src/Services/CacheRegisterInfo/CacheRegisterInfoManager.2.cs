/*
 * Maps front data onto GARSADEX payment and tax descriptions for the fiscal register identified by
 * the factory's DeviceId. Tax lookup is two-step: the register's tax category mapping gives a
 * register tax id, which is then resolved to name and percent in the factory's TaxItems. Payment
 * lookup has two entry points: one reads the register id stored on a cheque payment, the other
 * reads the register's payment type mapping. Both fall back to table entry "0" for cash and throw
 * for anything else that is unmapped.
 */
using System;
using System.Linq;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen.Services.CacheRegisterInfo
{
    internal class CacheRegisterInfoManager : ICacheRegisterInfoManager
    {
        private readonly IVGFRFactory _crFactory;

        /// <summary>
        /// Re-read from PluginContext on every access, so each lookup sees the register's current
        /// settings.
        /// </summary>
        private ICashRegisterInfo CashRegisterInfo => PluginContext.Operations.GetCashRegisterInfoById(_crFactory.DeviceId);

        public CacheRegisterInfoManager(IVGFRFactory crFactory)
        {
            _crFactory = crFactory;
        }

        public (string name, decimal percent) GetTaxInfo(Data.Assortment.IProduct product)
        {
            // A product without a tax category compares a null id here.
            var tax = CashRegisterInfo.TaxCategoryToFiscalRegisterTaxItems.FirstOrDefault(t => t.TaxCategoryId == product.TaxCategory?.Id);
            // Rejects both a missing mapping and a mapping whose TaxCategoryId is null. Either way
            // the product fails with DefaultTaxNotSupported.
            if (tax?.TaxCategoryId == null)
                throw new NotSupportedException(Errors.DefaultTaxNotSupported);

            var taxInfo = _crFactory.TaxItems.FirstOrDefault(t => t.TaxId == tax.TaxId)
                ?? throw new NotSupportedException(Errors.DefaultTaxNotSupported);

            return (taxInfo.TaxName, taxInfo.TaxPercent);
        }

        public GarsaDexPaymentType GetPaymentTypeInfo(ChequePaymentMapper paymentType)
        {
            // Payment must be set by the caller; the null-forgiving operator gives no check.
            if (string.IsNullOrEmpty(paymentType.Payment!.PaymentRegisterId))
            {
                // Only cash payments may omit the register id, and they default to BankNote. Card
                // payments without one throw with the flag set to false.
                return paymentType.IsCash
                    ? GarsaDexPaymentTypes.Types.FirstOrDefault(p => p.Id == "0")!
                    : throw new PaymentActionFailedException(Errors.PaymentTypeNotFound, false);
            }

            var vgType = GarsaDexPaymentTypes.Types.FirstOrDefault(t => t.Id == paymentType.Payment!.PaymentRegisterId)
                ?? throw new PaymentActionFailedException(Errors.PaymentTypeNotFound, false);

            return vgType;
        }

        public GarsaDexPaymentType GetPaymentTypeInfo(IPaymentType paymentType)
        {
            var paymentInfo = CashRegisterInfo.PaymentTypeToFiscalRegisterPaymentTypeIds
                .FirstOrDefault(p => p.PaymentType.Id == paymentType.Id);

            if (paymentInfo == null)
            {
                // Same fallback as the cheque overload, but an unmapped non-cash type raises a
                // configuration exception that carries the payment type id.
                return paymentType.Kind == PaymentTypeKind.Cash
                    ? GarsaDexPaymentTypes.Types.FirstOrDefault(p => p.Id == "0")!
                    : throw new PaymentTypeConfigurationException(paymentType.Id, Errors.PaymentTypeNotFound);
            }

            // A mapped id absent from GarsaDexPaymentTypes yields null here.
            var vgType = GarsaDexPaymentTypes.Types.FirstOrDefault(t => t.Id == paymentInfo.FiscalRegisterPaymentTypeId)!;

            return vgType;
        }
    }
}
