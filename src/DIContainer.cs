/*
 * Builds one process-wide generic host whose service provider supplies the plugin's services. The
 * first read of Instance runs the private constructor, which registers services through
 * RegisterServices, builds the host and starts it, so hosted services begin running at that
 * moment. GetService resolves types from that host, and Dispose stops the host before disposing
 * it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Devices;
using Resto.Front.Api.MivoFen.Services;
using Resto.Front.Api.MivoFen.Services.CacheRegisterInfo;
using Resto.Front.Api.MivoFen.Services.CashRegisterData;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory;
using Resto.Front.Api.MivoFen.Services.GuestInfo;
using Resto.Front.Api.MivoFen.Services.Print;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager;
using Resto.Front.Api.MivoFen.Services.VGEfiscalArticles;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen;

/// <summary>
/// Register all services and classes for DI
/// </summary>
internal class DIContainer : IDisposable
{
    #region private fields
    /// <summary>
    /// Set once disposal has run, so repeated Dispose calls do nothing.
    /// </summary>
    private bool disposedValue;
    private static DIContainer _instance;
    #endregion

    #region internal properties

    /// <summary>
    /// The first access creates and starts the host; later accesses return the same instance.
    /// </summary>
    internal static DIContainer Instance => _instance ??= new DIContainer();
    /// <summary>
    /// Service host for IServiceProvider
    /// </summary>
    internal IHost ServiceHost { get; private set; }

    #endregion

    #region private methods
    private DIContainer()
    {
        // The default builder also brings in the standard configuration, logging and options
        // services.
        IHostBuilder hostBuilder = Host.CreateDefaultBuilder();
        hostBuilder.ConfigureServices(RegisterServices);
        // Build creates the service provider from the registrations; nothing is resolved until a
        // service is requested.
        ServiceHost = hostBuilder.Build();
        // Start runs StartAsync on every hosted service, so GuestInfoButtons starts as soon as the
        // container is first used.
        ServiceHost.Start();
    }

    private static void RegisterServices(HostBuilderContext context, IServiceCollection services)
    {
        // Singletons are created on first request and shared until the host is disposed.
        services.AddSingleton<IVGFRFactory, FRFactory>();
        services.AddSingleton<IChequeRequestFactory, ChequeRequestFactory>();
        services.AddSingleton<IArticlesManager, ArticlesManager>();
        services.AddSingleton<ICacheRegisterInfoManager, CacheRegisterInfoManager>();
        services.AddSingleton<IChequeTaskProcessor, GARSADEXChequeTaskProcessor>();
        services.AddSingleton<ICashRegisterDataManagerFactory, CashRegisterDataManagerFactory>();
        services.AddSingleton<IStatusManagerFactory, StatusManagerFactory>();
        services.AddSingleton<IPayInOutStatusCheck, PayInOutStatusCheck>();
        services.AddSingleton<ILayoutSelector, LayoutSelector>();
        services.AddSingleton<IItemLineFactory, ItemLineFactory>();
        services.AddSingleton<IItemBuilder, ItemBuilder>();
        // Each item kind gets its own closed generic factory, so a consumer picks its factory by
        // the item type it asks for.
        services.AddSingleton<IItemFactory<IOrderProductItem>, OrderProductPositionFactory>();
        services.AddSingleton<IItemFactory<IOrderCompoundItem>, CompoundPositionFactory>();
        services.AddSingleton<IItemFactory<IOrderServiceItem>, ServicePositionFactory>();
        services.AddSingleton<IItemFactory<IEnumerable<IOrderModifierItem>>, ModifierPositionFactory>();

        // Registers VGEfiscalApi as a typed client: it receives an HttpClient from the client
        // factory and is resolved as transient.
        services.AddHttpClient<IVGEfiscalApi, VGEfiscalApi>();
        // Transient, so each resolution produces a new CashRegisterDataManager rather than a
        // shared one.
        services.AddTransient<ICashRegisterDataManager, CashRegisterDataManager>();
        services.AddSingleton<IGuestInfoManager, GuestInfoManager>();
        services.AddSingleton<IGuestInfoWindowManager, GuestInfoWindowManager>();

        // Hosted services are started by ServiceHost.Start and stopped by StopAsync in Dispose.
        services.AddHostedService<GuestInfoButtons>();
    }

    #endregion

    #region Public methods
    /// <summary>
    /// Provides a collection type service object of the type specified in the T parameter.
    /// </summary>
    /// <typeparam name="T">The type of the service object.</typeparam>
    /// <returns>The service object of the specified type from the DI service provider.</returns>
    /// <exception cref="InvalidOperationException"></exception>
    public T GetService<T>()
    {
        // Resolves through Instance rather than this; GetRequiredService throws
        // InvalidOperationException when T is not registered.
        return Instance.ServiceHost.Services.GetRequiredService<T>();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Stopping first runs the hosted services' StopAsync (GuestInfoButtons removes its buttons).
                ServiceHost.StopAsync().GetAwaiter().GetResult();
                // Dispose service providers
                ServiceHost.Dispose();
            }
            disposedValue = true;
        }
    }
    public void Dispose()
    {
        // Не изменяйте этот код. Разместите код очистки в методе "Dispose(bool disposing)".
        Dispose(disposing: true);
        // Tells the runtime not to finalize this object, because disposal has already run.
        GC.SuppressFinalize(this);
    }
    #endregion
}
