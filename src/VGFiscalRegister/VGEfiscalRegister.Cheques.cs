/*
 * Sends fiscal cheques to the eFiscal API and prints invoice copies. A sale builds a request and
 * posts it, then stores the request and response as JSON custom data keyed by order id. A refund
 * reads that record back to find the original invoice and chooses between a full refund and a
 * correction cheque. After either, the local session totals are updated, and the register data is
 * returned with the invoice ordinal number as the document number. Copies are requested either by
 * a typed number or by a closed order's first fiscal cheque number.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Devices;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager;
using Resto.Front.Api.MivoFen.Services.Print;
using Resto.Front.Api.MivoFen.VGFiscalRegister;

#pragma warning disable 1591, 1573, 1572, 1587

namespace Resto.Front.Api.MivoFen.VGFiscalRegister
{
    partial class VGEfiscalRegister
    {
        /// <summary>
        /// Prints nothing and returns the current register totals unchanged.
        /// </summary>
        public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            PluginLog.DebugInfo(PluginContext.Log, "");
            return GetCashRegisterData();
        }

        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context, IOperationService operationService)
        {
            PluginLog.StartMethod(PluginContext.Log);
            _layoutSelector.UpdatePrinterSettings();
            var response = chequeTask.IsRefund ? DoRefund(chequeTask) : DoSale(chequeTask);
            // Totals are written only after the API call returns, so an exception from DoSale or
            // DoRefund leaves the session totals untouched.
            UpdateDBRegisterData(chequeTask);
            PluginLog.FinishMethod(PluginContext.Log);
            return GetCashRegisterData(response.invoiceOrdNumber);
        }

        private ChequeResponse DoSale(ChequeTask chequeTask)
        {
            PluginLog.StartMethod(PluginContext.Log);
            var sale = _chequeRequestFactory.GetChequeRequest(chequeTask);
			var response = _efiscalApi.Cheque(sale);
	        // DoRefund later needs this saved pair; without it, a refund of this order cannot find
	        // the original invoice id.
	        SaveExternalData(chequeTask.OrderId, sale, response);
            PluginLog.FinishMethod(PluginContext.Log);
            return response;
        }
		
		private ChequeResponse DoRefund(ChequeTask chequeTask)
        {
            PluginLog.StartMethod(PluginContext.Log);

            // Falls back to a past order when the order is no longer current; an unresolvable
            // order stops the refund before any API call.
            var order = TryGetOrder(chequeTask);
            PluginLog.DebugInfo(PluginContext.Log, $"Refund for order #{order.Number} - {order.Id}");
            var externalData = GetExternalData(order.Id);
            ChequeResponse response;
            // A refund is full only when its sum equals the whole order sum, e.g. 100 of 100; 40
            // of 100 takes the correction path.
            if (IsFullRefund(chequeTask, order))
            {
                var request = _chequeRequestFactory.GetFullRefundRequest();
                // The full refund points at the original invoice through the id stored at sale
                // time.
                response = _efiscalApi.FullRefund(externalData.Response.invoiceId, request);
            }
            else
            {
                // A partial refund is posted as an ordinary cheque, built from the task together
                // with the stored sale data.
                var request = _chequeRequestFactory.GetCommonCorrectionRequest(chequeTask, externalData);
                response = _efiscalApi.Cheque(request);
            }
            PluginLog.DebugInfo(PluginContext.Log, "Refund result", response);
            PluginLog.DebugInfo(PluginContext.Log, "Refund success");

            PluginLog.FinishMethod(PluginContext.Log);
            return response;
        }

        private static IOrder TryGetOrder(ChequeTask chequeTask)
        {
            PluginLog.StartMethod(PluginContext.Log);
            // Current orders are looked up first; the past-order lookup runs only when this
            // returns null.
            var order = PluginContext.Operations.TryGetOrderById(chequeTask.OrderId);
            if (order == null)
            {
                PluginLog.DebugInfo(PluginContext.Log, $"Current order is null. Getting past order");
                // The past order id was stored under a key derived from the cheque task id.
                // chequeTask.Id must be set, because reading Value on an empty Guid? throws
                // InvalidOperationException.
                var pastOrderId = PluginContext.Operations.TryGetCustomData(GARSADEXChequeTaskProcessor.GetPastOrderIdKey(chequeTask.Id!.Value));
                // A missing or malformed stored id ends with ArgumentException.
                if (!Guid.TryParse(pastOrderId, out var pastOrderGuid))
                {
                    throw new ArgumentException(Errors.PastOrderIdParseFailed);
                }
                PluginLog.DebugInfo(PluginContext.Log, $"Past order id: {pastOrderId}");
                order = PluginContext.Operations.TryGetOrderById(pastOrderGuid);
            }
            PluginLog.FinishMethod(PluginContext.Log);

            // The past-order lookup can also return null, and that case throws a separate
            // ArgumentException.
            return order ?? throw new ArgumentException(Errors.PastOrderNull);
        }
        private static bool IsFullRefund(ChequeTask chequeTask, IOrder order) => chequeTask.ResultSum == order.ResultSum;

        private ChequeContainer GetExternalData(Guid orderId)
        {
            // Returns the container written by SaveExternalData. What comes back for an absent key
            // depends on TryDeserialize.
            return PluginContext.Operations
                .TryGetCustomData(GetExternalDataKey(orderId))
                .TryDeserialize<ChequeContainer>();
        }
        
        private void SaveExternalData(Guid orderId, ChequeRequest request, ChequeResponse response)
        {
            var data = new ChequeContainer(request, response);
            // AddOrUpdateCustomData keeps one record per order, so a second sale on the same order
            // replaces the first.
            PluginContext.Operations
                .AddOrUpdateCustomData(GetExternalDataKey(orderId), JsonConvert.SerializeObject(data));
        }

        internal static string GetExternalDataKey(Guid orderId)
        {
            // The key is the constant prefix, an underscore and the order Guid.
            return $"{ChequeExternalData}_{orderId}";
        }

        private void DoCopy((IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) actionParams)
        {
            // Cancelling the dialog gives a null result, which becomes a null number and ends in
            // the logged early return of DoCopy(int?).
            var chequeNumberToCopy = (NumberInputDialogResult)actionParams.ViewManager.ShowInputDialog(Language.InvoiceCopy, InputDialogTypes.Number);
            DoCopy(chequeNumberToCopy?.Number);
        }

        private void DoCopy((IViewManager ViewManager, IOrder Order, ICashRegisterInfo DeviceInfo) actionParams)
        {
            // Takes the order's first fiscal cheque number; an order with none yields null.
            int? chequeNumberToCopy = actionParams.Order.FiscalChequeNumbers.Cast<int?>().FirstOrDefault();
            DoCopy(chequeNumberToCopy);
        }
        
        private void DoCopy(int? chequeNumber)
        {
            PluginLog.StartMethod(PluginContext.Log);
            if (!chequeNumber.HasValue)
            {
                PluginLog.DebugWarn(PluginContext.Log, "Cheque number not defined");
                PluginLog.FinishMethod(PluginContext.Log);
                return;
            }
            PluginLog.DebugInfo(PluginContext.Log, $"Print copy for cheque: {chequeNumber}");
            // Asks the fiscal API for a copy by cheque number, with a default InvoiceCopyRequest.
            _efiscalApi.InvoiceCopy(chequeNumber.Value, new InvoiceCopyRequest());
            PluginLog.FinishMethod(PluginContext.Log);
        }
    }
}
