using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Builds all invoice lines of an order.
    /// </summary>
    internal interface IItemLineFactory
    {
        Item[] GetItems(IOrder order);
    }

    /// <summary>
    /// Turns one order item (or a set of modifiers) into invoice lines.
    /// </summary>
    internal interface IItemFactory<T>
    {
        IEnumerable<Item> FromOrderItem(T item, IOrder order);
    }

    /// <summary>
    /// Builds one invoice line for an order item.
    /// </summary>
    internal interface IItemBuilder
    {
        Item Build(IOrder order, Guid orderItemId, IProduct product, decimal quantity, decimal fullSum, decimal resultSum);
    }
}
