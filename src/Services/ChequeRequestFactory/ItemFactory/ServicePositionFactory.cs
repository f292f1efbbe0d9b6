/*
 * Builds the single invoice Item for a service order line.
 */
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Фабрика позиций услуги.
    /// </summary>
    internal sealed class ServicePositionFactory : IItemFactory<IOrderServiceItem>
    {
        private readonly IItemBuilder _itemBuilder;

        public ServicePositionFactory(IItemBuilder itemBuilder)
        {
            _itemBuilder = itemBuilder;
        }

        /// <inheritdoc />
        public System.Collections.Generic.IEnumerable<Item> FromOrderItem(IOrderServiceItem service, IOrder order)
        {
            // The amount is fixed at 1 and Cost stands in for price times amount, so a service is
            // always exactly one line.
            return new[]
            {
                _itemBuilder.Build(order, service.Id, service.Service, 1, service.Cost,
                    service.ResultSum)
            };
        }
    }
}
