/*
 * Builds one invoice Item for each kept modifier, using the shared item builder.
 */
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Фабрика позиций модификаторов.
    /// </summary>
    internal sealed class ModifierPositionFactory : IItemFactory<IEnumerable<IOrderModifierItem>>
    {
        private readonly IItemBuilder _itemBuilder;

        public ModifierPositionFactory(IItemBuilder itemBuilder)
        {
            _itemBuilder = itemBuilder;
        }

        /// <inheritdoc />
        public IEnumerable<Item> FromOrderItem(IEnumerable<IOrderModifierItem> modifiers, IOrder order)
        {
            // Drops deleted and free modifiers. For example, Price 0, Amount 2 and ResultSum 0 is
            // dropped, while Price 0 with ResultSum 50 is kept. The result is lazy and is built on
            // enumeration.
            return modifiers.Where(m => (!m.Deleted && ((m.Price * m.Amount != 0M) || (m.ResultSum != 0M))))
                .Select(m =>
                    _itemBuilder.Build(order,
                        m.Id, m.Product, m.Amount, m.Price * m.Amount, m.ResultSum));
        }
    }
}
