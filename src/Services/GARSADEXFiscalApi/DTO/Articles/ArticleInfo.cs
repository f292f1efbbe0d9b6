/*
 * Describes one article as the fiscal API returns it: id, name, unit, GTIN, price with an optional
 * tax-free price and quantity, tax label and rate, an optional category and an integer status.
 */
using System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles
{
    class ArticleInfo
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public string uom { get; set; }
        public int articleId { get; set; }
        public string gtin { get; set; }
        public decimal price { get; set; }
        public decimal? priceWithoutTax { get; set; }
        public bool priceLocked { get; set; }
        public decimal? qty { get; set; }
        public string label { get; set; }
        public decimal taxRate { get; set; }
        public Guid? categoryUuid { get; set; }
        public int status { get; set; }
    }
}
