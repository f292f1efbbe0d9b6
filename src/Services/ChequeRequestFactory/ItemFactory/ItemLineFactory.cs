/*
 * Turns an order into a flat array of fiscal invoice Items. It skips deleted root items and
 * dispatches each remaining one by its runtime type to the matching item factory. A root item can
 * yield several Items; for example, a product is followed by its modifier lines. Items keep the
 * order of order.Items.
 */
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.DAL.Models;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Фабрика позиций заказа.
    /// </summary>
    internal sealed class ItemLineFactory : IItemLineFactory
    {
        /// <summary>
        /// Nullable in declaration but always assigned from the constructor arguments.
        /// </summary>
        private readonly IItemFactory<IOrderCompoundItem>? _compoundPositionFactory;
        private readonly IItemFactory<IOrderProductItem>? _orderProductPositionFactory;
        private readonly IItemFactory<IOrderServiceItem>? _servicePositionFactory;

        public ItemLineFactory(IItemFactory<IOrderCompoundItem> compoundPositionFactory,
            IItemFactory<IOrderProductItem> orderProductPositionFactory,
            IItemFactory<IOrderServiceItem> servicePositionFactory)
        {
            _compoundPositionFactory = compoundPositionFactory;
            _orderProductPositionFactory = orderProductPositionFactory;
            _servicePositionFactory = servicePositionFactory;
        }

        /// <inheritdoc />
        public Item[] GetItems(IOrder order)
        {
            // The nested from flattens each root item's sequence; ToArray forces every factory
            // call to run here, so an unsupported item throws from this method.
            return
                (from rootItem in order.Items.Where(i => !i.Deleted)
                    from item in GetItems(rootItem, order)
                    select item).ToArray();
        }

        /// <summary>
        /// Возвращает сущность позиции ККМ, созданную на основании корневой позиции заказа.
        /// </summary>
        /// <param name="item">Корневая позиция заказа.</param>
        /// <param name="order">Заказ, в котором будет использоваться данная позиция.</param>
        private IEnumerable<Item> GetItems(IOrderRootItem item, IOrder order)
        {
            // The first matching case wins, so an item implementing several interfaces is handled
            // as a product before compound or service.
            switch (item)
            {
                case IOrderProductItem itemOrderProduct:
                    return _orderProductPositionFactory.FromOrderItem(itemOrderProduct, order);
                case IOrderCompoundItem itemCompound:
                    return _compoundPositionFactory.FromOrderItem(itemCompound, order);
                case IOrderServiceItem itemService:
                    return _servicePositionFactory.FromOrderItem(itemService, order);
                default:
                    // Any other root item kind aborts building the whole cheque.
                    throw new System.NotSupportedException($"{item.GetType().Name} not supported.");
            }
        }
    }
}
