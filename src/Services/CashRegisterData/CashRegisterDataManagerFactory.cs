/*
 * Hands out cash register data managers resolved from the service provider.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Resto.Front.Api.MivoFen.Services.CashRegisterData
{
    internal class CashRegisterDataManagerFactory : ICashRegisterDataManagerFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public CashRegisterDataManagerFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public ICashRegisterDataManager GetDataManager()
        {
            // GetService returns null if nothing is registered; the registration lifetime decides
            // whether callers share an instance.
            return _serviceProvider.GetService<ICashRegisterDataManager>();
        }
    }
}
