/*
 * Registers the plugin's parts with the host and removes them again. Subscribe puts the DI
 * container, a culture-change handler, and the cash register factory and cheque task processor
 * taken from that container into one CompositeDisposable, and Unsubscribe disposes them all at
 * once. The static fields read PluginContext when the class is first used, so it must be ready
 * before Subscribe.
 */
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.Devices;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;
using System;
using System.Globalization;
using System.Reactive.Disposables;

namespace Resto.Front.Api.MivoFen.Extensions
{
    internal static class SubscriptionExtention
    {
        private static readonly IOperationService operationService = PluginContext.Operations;
        private static readonly INotificationService notificationService = PluginContext.Notifications;

        internal static void Subscribe(this CompositeDisposable subscriptions)
        {
            subscriptions.Add(DIContainer.Instance);
            subscriptions.Add(notificationService.CurrentCultureChanged.Subscribe(x => ReinitializeCultureSubscribe(x.Item1, x.Item2)));

            var serviceProvider = DIContainer.Instance.ServiceHost.Services;
            subscriptions.Add(operationService.RegisterCashRegisterFactory(serviceProvider.GetService<IVGFRFactory>()));
            subscriptions.Add(operationService.RegisterChequeTaskProcessor(serviceProvider.GetService<IChequeTaskProcessor>()));
        }

        private static void ReinitializeCultureSubscribe(CultureInfo culture = null, CultureInfo uiCulture = null)
        {
            // Only when the event gives neither culture do both come from the host terminal
            // settings; if just one is null, it is not replaced.
            if (culture == null && uiCulture == null)
            {
                var settings = operationService.GetHostTerminalSettings();
                culture = settings.Culture;
                uiCulture = settings.UICulture;
            }
            
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            // The default-thread values also cover threads started later that have not set their
            // own culture.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        }

        internal static void Unsubscribe(this CompositeDisposable subscriptions)
        {
            subscriptions.Dispose();
        }
    }
}
