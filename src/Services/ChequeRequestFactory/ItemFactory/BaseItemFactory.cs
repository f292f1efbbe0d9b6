/*
 * Base class for factories that turn one kind of order item into invoice lines. It holds the
 * shared item builder and the modifier factory that subclasses use for attached modifiers.
 */
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    internal abstract class BaseItemFactory<T> : IItemFactory<T>
        where T : class
    {
        protected readonly IItemBuilder _itemBuilder;
        protected readonly IItemFactory<IEnumerable<IOrderModifierItem>> _modifierPositionFactory;

        protected BaseItemFactory(IItemBuilder itemBuilder,
            IItemFactory<IEnumerable<IOrderModifierItem>> modifierPositionFactory)
        {
            _itemBuilder = itemBuilder;
            _modifierPositionFactory = modifierPositionFactory;
        }

        /// <summary>
        /// May return several lines for one order item, such as a component followed by its
        /// modifiers.
        /// </summary>
        public abstract IEnumerable<Item> FromOrderItem(T item, IOrder order);
    }
}
