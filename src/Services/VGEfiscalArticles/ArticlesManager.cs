/*
 * Keeps a product in step with an article record on a remote fiscal API. It searches for an
 * article whose gtin equals the product's number, then either creates a new article or overwrites
 * the one found. Both paths build the same CreateArticleRequest from the product plus a tax label
 * and rate from the cache-register service, so tax data is read again on each call.
 */
using System;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Services.CacheRegisterInfo;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles;

namespace Resto.Front.Api.MivoFen.Services.VGEfiscalArticles
{
    internal sealed class ArticlesManager : IArticlesManager
    {
        private readonly IVGEfiscalApi _vgApi;
        private readonly ICacheRegisterInfoManager _taxService;

        public ArticlesManager( IVGEfiscalApi vgApi, ICacheRegisterInfoManager taxService)
        {
            _vgApi = vgApi;
            _taxService = taxService;
        }

        public ArticleInfo GetArticleInfo(IProduct product)
        {
            PluginLog.StartMethod(PluginContext.Log);
            var articleInfo = GetByGtin(product.Number);

            if (articleInfo == null)
            {
                return CreateArticle(product);
            }

            // Only the found article's uuid is reused; its content is rebuilt entirely from the
            // current product.
            articleInfo = UpdateArticle(articleInfo.uuid, product);

            PluginLog.FinishMethod(PluginContext.Log);
            return articleInfo;
        }

        public ArticleInfo UpdateArticle(Guid articleId, IProduct product)
        {
            // Names of every public instance property declared on CreateArticleRequest itself,
            // inherited ones excluded, are sent with the update as its list of properties.
            var requestPropsAll = typeof(CreateArticleRequest)
                .GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
                .Select(field => field.Name);

            var (taxLabel, taxRate) = _taxService.GetTaxInfo(product);

            var articleRequest = new CreateArticleRequest(product, taxLabel, taxRate);

            return _vgApi.UpdateArticle(articleId, articleRequest, requestPropsAll);
        }

        private ArticleInfo CreateArticle(IProduct product)
        {
            var (taxLabel, taxRate) = _taxService.GetTaxInfo(product);

            var articleRequest = new CreateArticleRequest(product, taxLabel, taxRate);

            return _vgApi.CreateArticle(articleRequest);
        }

        /// <summary>
        /// Ordering by articleId ascending with limit 1 means that if several articles share a
        /// gtin, the one with the lowest articleId wins; an empty result yields null, which sends
        /// the caller down the create path.
        /// </summary>
        private ArticleInfo GetByGtin(string gtin)
        {
            var searchRequest = new SearchArticleRequest
            {
                filter = new Filter
                {
                    type = FilterType.And,
                    conditions = new[]
                    {
                        new Condition
                        {
                            property = "gtin",
                            op = Operators.Equals,
                            value = gtin,
                        },
                    },
                },
                order = new[] {new ArticleSearchOrder { direction = Directions.ASC, property = "articleId"}},
                limit = 1
            };

            return _vgApi.SearchArticle(searchRequest).FirstOrDefault();
        }
    }
}
