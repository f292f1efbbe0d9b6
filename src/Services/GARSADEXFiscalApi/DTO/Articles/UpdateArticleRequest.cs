/*
 * Body for changing an existing article's name, unit of measure and price.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles;

class UpdateArticleRequest
{
    public string name { get; set; }
    public string uom { get; set; }
    public decimal price { get; set; }
}
