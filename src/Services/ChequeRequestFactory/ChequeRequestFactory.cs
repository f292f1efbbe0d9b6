/*
 * Builds the fiscal invoice request for a cheque task. It resolves the cashier through the front
 * operations and the fiscal API, and turns the task's cash and card payments into signed payment
 * lines. Item lines come from the task's sales for refunds and from the live order otherwise.
 * GetPayments also yields the single invoice kind and rejects a mix of kinds. The correction
 * request reuses GetChequeRequest and then marks the result corrective against an earlier cheque.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.CacheRegisterInfo;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory;
using Resto.Front.Api.MivoFen.Services.GuestInfo;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.VGEfiscalArticles;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    internal sealed class ChequeRequestFactory : IChequeRequestFactory
    {
        /// <summary>
        /// Every request built here asks for printing.
        /// </summary>
        private const bool DefaultPrint = true;
        private readonly IVGEfiscalApi _vgApi;
        private readonly IArticlesManager _articlesManager;
        private readonly ICacheRegisterInfoManager _cashRegisterInfoManager;
        private readonly IGuestInfoManager _guestInfoManager;
        private readonly IItemLineFactory _itemLineFactory;

        public ChequeRequestFactory(IVGEfiscalApi vgApi,
                                    IArticlesManager articlesManager,
                                    ICacheRegisterInfoManager cashRegisterInfoManager,
                                    IGuestInfoManager guestInfoManager,
                                    IItemLineFactory itemLineFactory
        ) {
            _vgApi = vgApi;
            _articlesManager = articlesManager;
            _cashRegisterInfoManager = cashRegisterInfoManager;
            _guestInfoManager = guestInfoManager;
            _itemLineFactory = itemLineFactory;
        }

        public ChequeRequest GetChequeRequest(ChequeTask task) {
            PluginLog.StartMethod(PluginContext.Log);
            // Throws if the cashier id has no front user, and throws again if the fiscal API has
            // no operator for that user; both checks run before any items or payments are read.
            var user = PluginContext.Operations.TryGetUserById(task.CashierId)
                       ?? throw new ArgumentException(string.Format(Errors.CashierNotFoundId, task.CashierId));
            var cashier = _vgApi.GetOperator(user)
                                ?? throw new ArgumentException(Errors.CashierNotFoundVG);
            // Cash payments are placed before card payments, so the payment array keeps that
            // order.
            var cashPayments = task.CashPayments.Select(p => new ChequePaymentMapper {Payment = p, IsCash = true});
            var cardPayments = task.CardPayments.Select(p => new ChequePaymentMapper {Payment = p, IsCash = false});
            var payments = cashPayments.Concat(cardPayments);
            var invoicerequest = new Invoicerequest {
                issuedBy = cashier.uuid,
                invoiceType = InvoiceTypes.Invoice,
                items = GetItems(task),
                payment = GetPayments(payments, task.IsRefund, out var invoiceKind),
                invoiceKind = invoiceKind
            };
            var guestData = _guestInfoManager.GetGuestInfo(task.OrderId, task);
            // Null guest data leaves buyer and note null.
            invoicerequest.buyer = guestData?.Buyer;
            invoicerequest.note = guestData?.Note;
            var request = new ChequeRequest { print = DefaultPrint, invoiceRequest = invoicerequest};
            PluginLog.FinishMethod(PluginContext.Log);
            return request;
        }

        public ChequeRequest GetCommonCorrectionRequest(ChequeTask refundTask, ChequeContainer externalData)
        {
            PluginLog.StartMethod(PluginContext.Log);
            var request = GetChequeRequest(refundTask);
            // The invoice built for the task is kept as it is; only its type changes, and it
            // references the iic and issue time from the earlier cheque's response.
            request.invoiceRequest.invoiceType = InvoiceTypes.Corrective;
            var externalDataResponse = externalData.Response;
            request.invoiceRequest.correctiveInvoice =
                new CorrectiveInvoice(externalDataResponse.iic, externalDataResponse.issuedAt, "Corrective");
            PluginLog.FinishMethod(PluginContext.Log);
            return request;
        }

        public FullRefundRequest GetFullRefundRequest() {
            PluginLog.StartMethod(PluginContext.Log); 
            var request = new FullRefundRequest {print = DefaultPrint};
            PluginLog.FinishMethod(PluginContext.Log);
            return request;
        }


        /// <summary>
        /// vgPayments is a deferred query, so the payment type lookup runs again each time it is
        /// enumerated below.
        /// </summary>
        private Payment[] GetPayments(
            IEnumerable<ChequePaymentMapper> frontPayments,
            bool isRefund,
            out string invoiceKind)
        {
            var vgPayments = frontPayments
                .Select(p => new { Payment = p, Type = _cashRegisterInfoManager.GetPaymentTypeInfo(p) });

            var payments = vgPayments
                .Select(p => new Payment
                {
                    amount = p.Payment.Payment.Sum * (isRefund ? -1 : 1),
                    paymentType = p.Type.VgName
                })
                .ToArray();

            var invoiceKinds = vgPayments.GroupBy(p => p.Type.InvoiceKind).Select(p => p.Key);
            // Exactly one distinct invoice kind is required. A cash payment plus a non-cash
            // payment gives two kinds and throws, and no payments at all gives zero kinds and also
            // throws.
            if (invoiceKinds.Count() != 1)
            {
                throw new ArgumentException(Errors.CombinedPaymentsNotAllowed);
            }

            invoiceKind = invoiceKinds.FirstOrDefault();

            return payments;
        }

        private Item[] GetItems(ChequeTask task) {
            // Refunds are built from the task's own sales lines, not from the order.
            if (task.IsRefund)
            {
                return GetItemsFromSales(task.Sales, task.IsRefund);
            }

            var order = PluginContext.Operations.TryGetOrderById(task.OrderId) ??
                        throw new ArgumentException(Errors.PastOrderNull);
            var items = _itemLineFactory.GetItems(order);
            var totalSumByItems = items.Sum(i => i.TotalAmount);
            // A mismatch with the task total is only logged, so the invoice can carry items whose
            // sum differs from ResultSum.
            if (totalSumByItems != task.ResultSum)
            {
                PluginLog.DebugWarn(PluginContext.Log,
                    $"Items sum {totalSumByItems} differs from cheque task sum {task.ResultSum}", items);
            }
            return items;
        }

        private Item[] GetItemsFromSales(IEnumerable<ChequeSale> sales, bool isRefund)
        {
            return sales
                .Select(sale =>
                {
                    // Each sale's product supplies the article uuid and the tax label and rate,
                    // and the refund flag is passed on to the Item constructor.
                    var product = PluginContext.Operations.GetProductById(sale.ProductId);
                    var articleInfo = _articlesManager.GetArticleInfo(product);
                    var (taxLabel, taxRate) = _cashRegisterInfoManager.GetTaxInfo(product);
                    return new Item(articleInfo.uuid, product, sale, taxLabel, taxRate, isRefund);
                })
                .ToArray();
        }
    }
}
