/*
 * Hosted service that puts a buyer info button on the payment screen and on the delivery order
 * edit screen. The buttons exist only while the settings enable the custom guest info window.
 * StartAsync subscribes to settings changes. Each change removes the current buttons and screen
 * subscription, then adds them again when the setting is on. Clicking a button opens the guest
 * info window for that order. Afterwards, and whenever one of those screens opens, the button's
 * flag shows whether guest info is stored for the order. StopAsync disposes everything.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen.Services.GuestInfo
{
    class GuestInfoButtons : IHostedService
    {
        /// <summary>
        /// Vector path data passed to both buttons as their icon.
        /// </summary>
        private const string IconGeometry =
            "M42.85,358.075c0-24.138,0-306.758,0-330.917c23.9,0,278.867,0,302.767,0c0,8.542,0,49.44,0,99.722 c5.846-1.079,11.842-1.812,17.99-1.812c3.149,0,6.126,0.647,9.232,0.928V0H15.649v385.233h224.638v-27.158 C158.534,358.075,57.475,358.075,42.85,358.075z M81.527,206.842h184.495c1.812-10.16,5.393-19.608,10.095-28.452H81.527V206.842z M81.527,295.822h191.268c5.112-3.106,10.57-5.63,16.415-7.183c-5.544-6.45-10.095-13.697-13.978-21.269H81.527V295.822z M363.629,298.669c41.071,0,74.16-33.197,74.16-74.139c0-40.984-33.09-74.16-74.16-74.16 c-40.898,0-74.009,33.176-74.009,74.16C289.62,265.472,322.731,298.669,363.629,298.669z M423.143,310.706H304.288c-21.226,0-38.612,19.457-38.612,43.422v119.33c0,1.316,0.604,2.481,0.69,3.84h194.59 c0.086-1.337,0.69-2.524,0.69-3.84v-119.33C461.733,330.227,444.39,310.706,423.143,310.706z";

        /// <summary>
        /// Passed as the enabled flag of both buttons.
        /// </summary>
        private const bool IsEnabled = true;

        /// <summary>
        /// Each tuple holds the button id, which state updates need, and the disposable that
        /// removes the button.
        /// </summary>
        private (Guid, IDisposable) _paymentScreenButton;
        private (Guid, IDisposable) _deliveryOrderScreenButton;

        private readonly IGuestInfoManager _guestInfoManager;
        private readonly IGuestInfoWindowManager _guestInfoWindowManager;
        private readonly IVGFRFactory _factory;
        
        /// <summary>
        /// Clear disposes the held buttons and subscription but keeps the container usable for the
        /// next settings change. Dispose in StopAsync ends it for good.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public GuestInfoButtons(IGuestInfoManager guestInfoManager, IGuestInfoWindowManager guestInfoWindowManager, IVGFRFactory factory)
        {
            _guestInfoManager = guestInfoManager;
            _guestInfoWindowManager = guestInfoWindowManager;
            _factory = factory;
        }
        
        /// <summary>
        /// Adds no buttons itself. Nothing appears until the factory raises OnSettingsChanged.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            _factory.OnSettingsChanged += OnSettingsChanged;
            return Task.CompletedTask;
        }

        private void OnSettingsChanged(VGSettings newSettings)
        {
            // Clearing first keeps repeated settings changes from stacking duplicate buttons and
            // screen subscriptions.
            _subscriptions.Clear();

            // A null setting, or a null Value, counts as disabled.
            if (newSettings.UseCustomGuestInfoWindow?.Value ?? false)
            {
                AddSubscriptions();
            }
        }

        private void AddSubscriptions()
        {
            // The first flag starts as false. Later, UpdateButtonState sets it to whether guest
            // info exists. args.Item1 is the order the screen shows.
            _paymentScreenButton = PluginContext.Operations.AddButtonToPaymentScreen(
                Language.BuyerInfoButtonCaption,
                false,
                IsEnabled,
                args => OnButtonClick(args.Item1),
                IconGeometry);

            _subscriptions.Add(_paymentScreenButton.Item2);

            _deliveryOrderScreenButton = PluginContext.Operations.AddButtonToDeliveryOrderEditScreen(
                Language.BuyerInfoButtonCaption,
                false,
                IsEnabled,
                args => OnButtonClick(args.Item1),
                IconGeometry);

            _subscriptions.Add(_deliveryOrderScreenButton.Item2);

            // Refreshes the button flag each time a payment or delivery edit screen opens, since
            // the stored data may have changed elsewhere.
            _subscriptions.Add(PluginContext.Notifications.ScreenChanged.Subscribe(OnScreenChanged));
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _subscriptions.Dispose();
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// ShowWindow returns after the window closes, so the flag update afterwards reflects a
        /// save or a clear.
        /// </summary>
        private void OnButtonClick(IOrder order)
        {
            _guestInfoWindowManager.ShowWindow(order.Id);
            UpdateButtonState(order);
        }

        /// <summary>
        /// Any other screen is ignored.
        /// </summary>
        private void OnScreenChanged(IScreen screen)
        {
            switch (screen)
            {
                case IOrderPayScreen orderPayScreen:
                    UpdateButtonState(orderPayScreen.Order);
                    break;
                
                case IDeliveryOrderEditScreen editScreen:
                    UpdateButtonState(editScreen.Order);
                    break;
            }
        }

        /// <summary>
        /// Sends the flag to the button that matches the order kind, using the id saved when the
        /// buttons were added.
        /// </summary>
        private void UpdateButtonState(IOrder order)
         {
             var guestInfoExists = _guestInfoManager.GuestInfoExists(order.Id);
             
             switch (order)
             {
                 // This case must come before the `not null` case, because a delivery order would
                 // also match that one.
                 case IDeliveryOrder deliveryOrder:
                     PluginContext.Operations.UpdateDeliveryOrderEditScreenButtonState(
                         _deliveryOrderScreenButton.Item1, 
                         null, 
                         guestInfoExists);
                     break;
                 
                 case not null:
                     PluginContext.Operations.UpdatePaymentScreenButtonState(
                         _paymentScreenButton.Item1, 
                         null, 
                         guestInfoExists);
                     break;
             }
        }
    }
}
