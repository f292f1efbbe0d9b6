/*
 * Maps a product's tax category and a cheque payment to the fiscal register's tax rate and
 * GarsaDex payment type. Each lookup first finds the binding in the cash register settings. It
 * then resolves that binding against the factory's tax items or the static GarsaDex payment type
 * list. A cash payment with no binding falls back to the payment type with id "0".
 */
using System;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen.Services.CacheRegisterInfo
{
    internal class CacheRegisterInfoManager: ICacheRegisterInfoManager
    {
        private readonly IVGFRFactory _crFactory;
        /// <summary>
        /// Re-read through PluginContext on every access, so each call sees the device's current
        /// bindings for the factory's DeviceId.
        /// </summary>
        private Front.Api.Data.Device.ICashRegisterInfo CashRegisterInfo => PluginContext.Operations.GetCashRegisterInfoById(_crFactory.DeviceId);

        public CacheRegisterInfoManager(IVGFRFactory crFactory)
        {
            _crFactory = crFactory;
        }

        /// <inheritdoc/>
        public (string TaxName, decimal TaxPercent) GetTaxInfo(IProduct product)
        {
            // Определяем из привязок идентификатор ставки в ФР для НДС установленной на продукт
            var tax = CashRegisterInfo.TaxCategoryToFiscalRegisterTaxItems.FirstOrDefault(t =>
                t.TaxCategoryId == product.TaxCategory?.Id);
            // Rejects both a missing binding and a binding without a tax category, which can match
            // when the product itself has no TaxCategory.
            if (tax is not { TaxCategoryId: not null })
                throw new NotSupportedException(Errors.DefaultTaxNotSupported);

            // The binding only gives a register tax id; its name and percent come from the
            // factory's TaxItems.
            var taxInfo = _crFactory.TaxItems.FirstOrDefault(t => t.TaxId == tax.TaxId) ??
                          throw new NotSupportedException(Errors.DefaultTaxNotSupported);
                          
            return (taxInfo.TaxName, taxInfo.TaxPercent);
        }

        public GarsaDexPaymentType GetPaymentTypeInfo(ChequePaymentMapper paymentType)
        {
            // With no register id set, only a cash payment can still be mapped; any other payment
            // fails.
            if (string.IsNullOrEmpty(paymentType.Payment.PaymentRegisterId))
            {
                if (paymentType.IsCash)
                    return GarsaDexPaymentTypes.Types.FirstOrDefault(p => p.Id == "0");
                throw new Front.Api.Exceptions.PaymentActionFailedException(Errors.PaymentTypeNotFound, false);
            }

            // A register id that is not in the GarsaDex list is treated like a missing one.
            return GarsaDexPaymentTypes.Types.FirstOrDefault(t => t.Id == paymentType.Payment.PaymentRegisterId) ??
                   throw new Front.Api.Exceptions.PaymentActionFailedException(Errors.PaymentTypeNotFound, false);
        }

        public GarsaDexPaymentType GetPaymentTypeInfo(Data.Payments.IPaymentType paymentType)
        {
            // Определяем из привязок идентификатор б типа оплаты в ФР для выбранного в чеке
            var paymentInfo = CashRegisterInfo.PaymentTypeToFiscalRegisterPaymentTypeIds.FirstOrDefault(p =>
                p.PaymentType.Id == paymentType.Id);
            // Unlike the cheque overload, a non-cash payment with no binding raises a
            // configuration error that carries the payment type id.
            if (paymentInfo is null)
                if (paymentType.Kind == Data.Payments.PaymentTypeKind.Cash)
                    return GarsaDexPaymentTypes.Types.FirstOrDefault(p => p.Id == "0");
                else
                    throw new Front.Api.Exceptions.PaymentTypeConfigurationException(paymentType.Id,
                        Errors.PaymentTypeNotFound);

            // May yield null when the bound register id is not in the GarsaDex list.
            return GarsaDexPaymentTypes.Types.FirstOrDefault(t => t.Id == paymentInfo.FiscalRegisterPaymentTypeId);
        }
    }
}
