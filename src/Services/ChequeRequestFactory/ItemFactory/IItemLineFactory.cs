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
}
