/*
 * Adds a toggle button to the payment screen that chooses between a slip on an EscPos printer and
 * an invoice on the system printer. Each press flips IsInvoice and mirrors it in the button state.
 * Every navigation to the payment screen resets the choice to slip. The choice reaches the fiscal
 * API only when UpdatePrinterSettings is called, and it then sends one of two fixed settings
 * objects.
 */
using System;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using PrinterSettings = Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System.Settings.Printer.PrinterSettings;
using GARSADEX = Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System.Settings.Printer;

namespace Resto.Front.Api.MivoFen.Services.Print
{
    class LayoutSelector : ILayoutSelector, IDisposable
    {
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        private Guid _buttonId;
        private bool IsInvoice { get; set; }
        private IVGEfiscalApi _vgApi;
        
        /// <summary>
        /// Fixed settings objects, reused on every call instead of being rebuilt.
        /// </summary>
        private readonly PrinterSettings _printSlip = new PrinterSettings()
        {
            PrinterType = GARSADEX.PrinterType.EscPos, 
            ReceiptLayout = GARSADEX.ReceiptLayout.Slip
        };

        private readonly PrinterSettings _printInvoice = new PrinterSettings()
        {
            PrinterType = GARSADEX.PrinterType.System,
            ReceiptLayout = GARSADEX.ReceiptLayout.Invoice
        };
        
        public LayoutSelector(IVGEfiscalApi vgApi)
        {
            _vgApi = vgApi;

            // The button is added once, in the constructor, and stays until Dispose. It starts
            // with IsInvoice, which is false at this point, and enabled.
            var (buttonId, button) = PluginContext.Operations.AddButtonToPaymentScreen(
                Language.BtnPrintInvoice,
                IsInvoice,
                true,
                Callback);
            
            _buttonId = buttonId;
            _subscriptions.Add(button);

            // Resets to slip on each new visit, so an invoice choice does not carry over to the
            // next order.
            _subscriptions.Add(PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(ResetButtonState));
        }

        /// <summary>
        /// For example, after one press IsInvoice is true and the API gets System with Invoice.
        /// After a second press it gets EscPos with Slip again.
        /// </summary>
        public void UpdatePrinterSettings() => _vgApi.SetPrinter(IsInvoice ? _printInvoice : _printSlip);

        private void ResetButtonState((IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext) callbackArgs)
        {
            IsInvoice = false;
            UpdateButtonState();
        }

        private void Callback((IOrder, IOperationService, IViewManager, (Guid, string, bool, string)) callbackArgs)
        {
            // Flips the choice. UpdateButtonState then makes the button show it.
            IsInvoice = !IsInvoice;
            UpdateButtonState();
        }
        
        private void UpdateButtonState() => 
            PluginContext.Operations.UpdatePaymentScreenButtonState(_buttonId, null, IsInvoice);

        public void Dispose()
        {
            // Clear disposes the button and the navigation subscription.
            _subscriptions?.Clear();
        }
    }
}
