/*
 * Builds one invoice line from an order item. The article uuid and the tax data come from the
 * managers, and the discount comes from the order's applied discounts for that item id. The line
 * total is the result sum, and the unit price is that sum divided by the quantity.
 */
using System;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.MivoFen.Services.CacheRegisterInfo;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.VGEfiscalArticles;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    internal sealed class ItemBuilder : IItemBuilder
    {
        private readonly IArticlesManager _articlesManager;
        private readonly ICacheRegisterInfoManager _cashRegisterInfoManager;
        private const int UnitPriceDecimals = 4;
        private const int PercentDecimals = 2;

        public ItemBuilder(IArticlesManager articlesManager, ICacheRegisterInfoManager cashRegisterInfoManager)
        {
            _articlesManager = articlesManager;
            _cashRegisterInfoManager = cashRegisterInfoManager;
        }

        public Item Build(IOrder order, Guid orderItemId, IProduct product, decimal quantity,
            decimal fullSum, decimal resultSum)
        {
            var articleInfo = _articlesManager.GetArticleInfo(product);
            var (taxLabel, taxRate) = _cashRegisterInfoManager.GetTaxInfo(product);
            var (discount, discountAmount) = GetDiscount(order, orderItemId, fullSum);
            return new Item
            {
                ArticleUuid = articleInfo.uuid,
                Name = product.Name,
                Uom = product.MeasuringUnit?.Name,
                Label = taxLabel,
                TaxRate = taxRate,
                UnitPrice = quantity != 0m ? Math.Round(resultSum / quantity, UnitPriceDecimals) : 0m,
                Quantity = quantity,
                Discount = discount,
                DiscountAmount = discountAmount,
                TotalAmount = resultSum
            };
        }

        private static (decimal discount, decimal discountAmount) GetDiscount(
            IOrder order, Guid orderItemId, decimal fullSum)
        {
            // Only discounts with a nonzero sum for this order item are counted.
            var discounts = order.AppliedDiscounts
                .Select(d => (discount: d,
                    amount: d.DiscountSumByOrderItemId.TryGetValue(orderItemId, out var amount) ? amount : 0m))
                .Where(a => a.amount != 0m)
                .ToList();

            var nonRounding = discounts.Where(a => !a.discount.IsRounding).ToList();
            // With exactly one non-rounding discount whose name holds a percent, that percent is
            // used, signed like its amount. The amount adds every entry of the same sign, rounding
            // included, so a 10% discount of 5 plus a rounding of 0.2 gives (10, 5.2).
            if (nonRounding.Count == 1 && DiscountPercentParser.TryParse(nonRounding[0].discount.Discount.DiscountType.Name, out var percentage))
            {
                var sign = nonRounding[0].amount > 0m ? 1 : -1;
                var amount = discounts.Where(a => Math.Sign(a.amount) == sign).Sum(a => a.amount);
                return (sign * percentage, amount);
            }

            // Otherwise only positive amounts count, and the percent comes from the full sum. A
            // discount of 3 on a full sum of 40 gives 7.50, and a zero full sum gives 0.
            var totalAmount = discounts.Where(a => a.amount > 0m).Sum(a => a.amount);
            var totalPercentage = fullSum != 0m ? Math.Round(totalAmount / fullSum * 100m, PercentDecimals) : 0m;
            return (totalPercentage, totalAmount);
        }
    }
}
