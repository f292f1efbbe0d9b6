/*
 * Splits a compound order item into invoice lines. The primary component comes first, then the
 * optional secondary component, each followed by its own modifiers. The common modifiers of the
 * whole item come last.
 */
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    internal sealed class CompoundPositionFactory : BaseItemFactory<IOrderCompoundItem>
    {
        public CompoundPositionFactory(
            IItemBuilder itemBuilder,
            IItemFactory<IEnumerable<IOrderModifierItem>> modifierPositionFactory) :
            base(itemBuilder, modifierPositionFactory)
        {
        }

        public override IEnumerable<Item> FromOrderItem(IOrderCompoundItem compoundItem, IOrder order)
        {
            var items = new List<Item>();
            // Both components take the compound item's Amount as their quantity, so a two-portion
            // item yields two component lines, each with quantity 2.
            items.AddRange(GetItems(compoundItem.PrimaryComponent, compoundItem.Amount, order));
            if (compoundItem.SecondaryComponent != null)
            {
                items.AddRange(GetItems(compoundItem.SecondaryComponent, compoundItem.Amount, order));
            }
            // A null or empty set of common modifiers adds nothing.
            if (compoundItem.CommonModifiers?.Count > 0)
            {
                items.AddRange(_modifierPositionFactory.FromOrderItem(compoundItem.CommonModifiers, order));
            }

            return items;
        }

        private IEnumerable<Item> GetItems(IOrderCompoundItemComponent component, decimal amount, IOrder order)
        {
            // The full sum passed to the builder is the undiscounted price times the amount. The
            // result sum is the component's own sum, which the builder uses for the line total and
            // the unit price.
            var item = _itemBuilder.Build(order, component.Id, component.Product, amount,
                component.Price * amount, component.ResultSum);
            var modifierItems = _modifierPositionFactory.FromOrderItem(component.Modifiers, order);
            var list = new List<Item>(1) {item};
            list.AddRange(modifierItems);
            return list;
        }
    }
}
