/*
 * Declares an article lookup for a product, and an update of an article by id from product data,
 * both returning ArticleInfo.
 */
using System;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles;

namespace Resto.Front.Api.MivoFen.Services.VGEfiscalArticles
{
    internal interface IArticlesManager
    {
        ArticleInfo GetArticleInfo(IProduct product);
        ArticleInfo UpdateArticle(Guid articleId, IProduct product);
    }
}
