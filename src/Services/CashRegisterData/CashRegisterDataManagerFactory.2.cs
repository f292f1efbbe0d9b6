/*
 * Hands out cash register data managers from the dependency container; lifetime and sharing follow
 * the container registration.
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
            // GetService returns null when nothing is registered, and the null-forgiving operator
            // passes that null through.
            return _serviceProvider.GetService<ICashRegisterDataManager>()!;
        }
    }
}
