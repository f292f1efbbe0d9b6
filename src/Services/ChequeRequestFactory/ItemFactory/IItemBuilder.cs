using System;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Builds one invoice line for an order item.
    /// </summary>
    internal interface IItemBuilder
    {
        Item Build(IOrder order, Guid orderItemId, IProduct product, decimal quantity, decimal fullSum, decimal resultSum);
    }
}
