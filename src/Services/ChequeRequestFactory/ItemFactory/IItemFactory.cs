using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Turns one order item (or a set of modifiers) into invoice lines.
    /// </summary>
    internal interface IItemFactory<T>
    {
        IEnumerable<Item> FromOrderItem(T item, IOrder order);
    }
}
