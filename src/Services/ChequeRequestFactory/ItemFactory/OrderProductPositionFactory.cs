/*
 * Builds the Items for a product order line: the product itself, then its assigned modifiers from
 * the modifier factory.
 */
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Фабрика позиций продукта.
    /// </summary>
    internal sealed class OrderProductPositionFactory : BaseItemFactory<IOrderProductItem>
    {
        public OrderProductPositionFactory(IItemBuilder itemBuilder, IItemFactory<IEnumerable<IOrderModifierItem>> modifierPositionFactory)
            : base(itemBuilder, modifierPositionFactory)
        {
        }

        /// <inheritdoc />
        public override IEnumerable<Item> FromOrderItem(IOrderProductItem productItem, IOrder order)
        {
            // The full sum is Price times Amount, for example 150 × 2 = 300, and it is passed
            // alongside ResultSum.
            var item = _itemBuilder.Build(order,
                productItem.Id, productItem.Product, productItem.Amount, productItem.Price * productItem.Amount, productItem.ResultSum);
            var result = new List<Item> { item };
            // Modifier lines are appended right after their product, so they stay adjacent in the
            // cheque.
            result.AddRange(_modifierPositionFactory.FromOrderItem(productItem.AssignedModifiers, order));
            return result;
        }
    }
}
