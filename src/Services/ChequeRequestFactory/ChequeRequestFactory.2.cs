/*
 * Turns a front cheque task into a GARSADEX invoice request. It resolves the cashier first to a
 * front user and then to a VG operator. Sales become items with article and tax data, and cash and
 * card payments become signed payments that must share one invoice kind. Guest buyer and note are
 * attached last. A correction reuses the regular request, switches it to "Corrective" and
 * references the original invoice by its iic and issue time. A full refund request carries only
 * the print flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.CacheRegisterInfo;
using Resto.Front.Api.MivoFen.Services.GuestInfo;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.VGEfiscalArticles;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    internal sealed class ChequeRequestFactory : IChequeRequestFactory
    {
        private const bool DefaultPrint = true;

        private readonly IVGEfiscalApi _vgApi;
        private readonly IArticlesManager _articlesManager;
        private readonly ICacheRegisterInfoManager _cashRegisterInfoManager;
        private readonly IGuestInfoManager _guestInfoManager;

        public ChequeRequestFactory(IVGEfiscalApi vgApi, IArticlesManager articlesManager, ICacheRegisterInfoManager cashRegisterInfoManager, IGuestInfoManager guestInfoManager)
        {
            _vgApi = vgApi;
            _articlesManager = articlesManager;
            _cashRegisterInfoManager = cashRegisterInfoManager;
            _guestInfoManager = guestInfoManager;
        }

        public ChequeRequest GetChequeRequest(ChequeTask task)
        {
            PluginContext.Log.StartMethod(nameof(GetChequeRequest));

            // Unknown user ids and users without a VG operator both abort with ArgumentException.
            var user = PluginContext.Operations.TryGetUserById(task.CashierId)
                ?? throw new ArgumentException(string.Format(Errors.CashierNotFoundId, task.CashierId));

            var vgCashier = _vgApi.GetOperator(user)
                ?? throw new ArgumentException(Errors.CashierNotFoundVG);

            // Cash payments come first, then card payments. IsCash decides whether a missing
            // register id may fall back to BankNote.
            var payments = task.CashPayments.Select(p => new ChequePaymentMapper { Payment = p, IsCash = true })
                .Concat(task.CardPayments.Select(p => new ChequePaymentMapper { Payment = p, IsCash = false }));

            // Initializer members run in order, so item errors such as tax failures surface before
            // payment errors. The out variable invoiceKind is filled by GetPayments before the
            // next member reads it.
            var request = new Invoicerequest
            {
                issuedBy = vgCashier.uuid,
                invoiceType = "Invoice",
                items = GetItems(task.Sales, task.IsRefund),
                payment = GetPayments(payments, task.IsRefund, out var invoiceKind),
                invoiceKind = invoiceKind,
            };

            // A null guest info leaves buyer and note null.
            var guestInfo = _guestInfoManager.GetGuestInfo(task.OrderId, task);
            request.buyer = guestInfo?.Buyer;
            request.note = guestInfo?.Note;

            var result = new ChequeRequest
            {
                print = DefaultPrint,
                invoiceRequest = request,
            };

            PluginContext.Log.FinishMethod(nameof(GetChequeRequest));

            return result;
        }

        public ChequeRequest GetCommonCorrectionRequest(ChequeTask refundTask, ChequeContainer externalData)
        {
            PluginContext.Log.StartMethod(nameof(GetCommonCorrectionRequest));

            // Built from the refund task, so amounts are already negated before the type is
            // overridden. externalData.Response must be non-null.
            var request = GetChequeRequest(refundTask);
            request.invoiceRequest.invoiceType = "Corrective";
            var correctedBill = externalData.Response!;
            request.invoiceRequest.correctiveInvoice = new CorrectiveInvoice(correctedBill.iic, correctedBill.issuedAt, "Corrective");

            PluginContext.Log.FinishMethod(nameof(GetCommonCorrectionRequest));

            return request;
        }

        public FullRefundRequest GetFullRefundRequest()
        {
            PluginContext.Log.StartMethod(nameof(GetFullRefundRequest));
            var result = new FullRefundRequest
            {
                print = DefaultPrint,
            };
            PluginContext.Log.FinishMethod(nameof(GetFullRefundRequest));
            return result;
        }

        /// <summary>
        /// The mapping is deferred, so each enumeration below repeats the payment type lookups.
        /// </summary>
        private Payment[] GetPayments(IEnumerable<ChequePaymentMapper> frontPayments, bool isRefund, out string invoiceKind)
        {
            var mapping = frontPayments
                .Select(p => (Payment: p, Type: _cashRegisterInfoManager.GetPaymentTypeInfo(p)));

            var payments = mapping.Select(p => new Payment
            {
                amount = p.Payment.Payment.Sum * (isRefund ? -1 : 1),
                paymentType = p.Type.VgName,
            }).ToArray();

            // Определяем общий тип платежа чека, в разных платежах он может быть разный
            var invoiceKinds = mapping.GroupBy(p => p.Type.InvoiceKind)
                .Select(p => p.Key);
            // Zero payments give zero kinds and also throw. Example: register ids "0" (Cash) and
            // "2" (NonCash) give two kinds and throw, while "0" and "1" share "Cash" and pass.
            if (invoiceKinds.Count() != 1)
            {
                throw new ArgumentException(Errors.CombinedPaymentsNotAllowed);
            }
            invoiceKind = invoiceKinds.FirstOrDefault();

            return payments;
        }

        private Item[] GetItems(IEnumerable<ChequeSale> sales, bool isRefund)
        {
            var items = sales.Select(sale =>
            {
                // Each sale needs a product, an article and a tax mapping. Any failure throws and
                // drops the whole request.
                var product = PluginContext.Operations.GetProductById(sale.ProductId);
                var articleInfo = _articlesManager.GetArticleInfo(product);
                var taxInfo = _cashRegisterInfoManager.GetTaxInfo(product);
                return new Item(articleInfo.uuid, product, sale, taxInfo.name, taxInfo.percent, isRefund);
            }).ToArray();

            return items;
        }
    }

    /// <summary>
    /// Pairs a cheque payment with whether it came from the cash or the card list.
    /// </summary>
    internal class ChequePaymentMapper
    {
        public ChequePayment? Payment { get; set; }
        public bool IsCash { get; set; }
    }

    internal static class GarsaDexPaymentTypes
    {
        /// <summary>
        /// A new array is built on each access. Ids are compared as strings, so "3.1" and "3.2" are
        /// distinct entries.
        /// </summary>
        public static IEnumerable<GarsaDexPaymentType> Types => new[]
        {
            new GarsaDexPaymentType { Id = "0", Name = "BankNote", InvoiceKind = "Cash"},
            new GarsaDexPaymentType { Id = "1", Name = "Card", InvoiceKind = "Cash"},
            new GarsaDexPaymentType { Id = "2", Name = "BusinessCard", InvoiceKind = "NonCash"},
            new GarsaDexPaymentType { Id = "3.1", Name = "AdvanceCash", InvoiceKind = "Cash", VgName = "Advance"},
            new GarsaDexPaymentType { Id = "3.2", Name = "AdvanceNonCash", InvoiceKind = "NonCash", VgName = "Advance"},
            new GarsaDexPaymentType { Id = "4", Name = "Factoring", InvoiceKind = "NonCash"},
            new GarsaDexPaymentType { Id = "5", Name = "SVoucher", InvoiceKind = "NonCash"},
            new GarsaDexPaymentType { Id = "6", Name = "Account", InvoiceKind = "NonCash"},
            new GarsaDexPaymentType { Id = "7", Name = "Order", InvoiceKind = "Cash"},
            new GarsaDexPaymentType { Id = "8", Name = "OtherCash", InvoiceKind = "Cash"},
            new GarsaDexPaymentType { Id = "9", Name = "Company", InvoiceKind = "NonCash"},
            new GarsaDexPaymentType { Id = "10", Name = "Other", InvoiceKind = "NonCash"},
        };
    }

    public class GarsaDexPaymentType
    {
        private string? vgName;

        public string? Id { get; set; }
        public string? Name { get; set; }
        public string? InvoiceKind { get; set; }
        public string? VgName
        {
            // Example: Name "Card" with no VgName yields "Card"; AdvanceCash yields "Advance".
            get => vgName ?? Name;
            set => vgName = value;
        }
    }
}
