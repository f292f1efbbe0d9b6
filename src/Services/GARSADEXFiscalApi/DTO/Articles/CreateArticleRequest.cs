/*
 * Request body for creating an article. It can be filled from a product's name, measuring unit
 * name, price and number, plus a tax label and rate that the caller supplies.
 */
using Resto.Front.Api.Data.Assortment;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles;

class CreateArticleRequest
{
    public CreateArticleRequest() { }

    /// <summary>
    /// Reads product.MeasuringUnit.Name, so the product must have a measuring unit. The product's
    /// Number is sent as the gtin.
    /// </summary>
    public CreateArticleRequest(IProduct product, string taxLabel, decimal taxRate)
    {
        name = product.Name;
        uom = product.MeasuringUnit.Name;
        price = product.Price;
        gtin = product.Number;
        label = taxLabel;
        this.taxRate = taxRate;
    }
    
    public string name { get; set; }
    public string uom { get; set; }
    public string gtin { get; set; }
    public decimal price { get; set; }
    public string label { get; set; }
    public decimal taxRate { get; set; }
}
