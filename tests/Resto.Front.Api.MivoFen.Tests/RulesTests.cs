/*
 * Checks the rules the cheque jobs depend on, both in isolation and against the front's
 * configuration. `LineRulesTests` builds invoice lines from stub article and tax managers and a
 * hand-made order whose discounts all apply to one line, then checks discount percent, amount,
 * unit price and refund signs. It also checks the buyer dialog's view model. `BindingRulesTests`
 * resolves payment types and taxes through the container's `ICacheRegisterInfoManager` against the
 * fixture's data, including unbound, blank and unknown ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrontHost;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.MivoFen.Services.CacheRegisterInfo;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.GuestInfo;
using Resto.Front.Api.MivoFen.Services.VGEfiscalArticles;
using Resto.Front.Api.MivoFen.UI.GuestInfoWindow;
using Xunit;

namespace Resto.Front.Api.MivoFen.Tests
{
    /// <summary>The rules the cheque jobs rest on: invoice lines, discounts and the buyer window's form.</summary>
    public class LineRulesTests
    {
        /// <summary>
        /// Article stub: every product maps to an empty-uuid article, and updates are not expected.
        /// </summary>
        private sealed class Articles : IArticlesManager
        {
            public ArticleInfo GetArticleInfo(IProduct product) => new ArticleInfo { uuid = Guid.Empty };
            public ArticleInfo UpdateArticle(Guid articleId, IProduct product) => throw new NotSupportedException();
        }

        /// <summary>
        /// Tax stub: every product is taxed as VAT_21 at 21 percent; payment lookups are not
        /// expected here.
        /// </summary>
        private sealed class Taxes : ICacheRegisterInfoManager
        {
            public GarsaDexPaymentType GetPaymentTypeInfo(IPaymentType paymentType) => throw new NotSupportedException();
            public GarsaDexPaymentType GetPaymentTypeInfo(ChequePaymentMapper paymentType) => throw new NotSupportedException();
            public (string TaxName, decimal TaxPercent) GetTaxInfo(IProduct product) => ("VAT_21", 21m);
        }

        /// <summary>
        /// Minimal order exposing only the applied discounts; the other members return fixed empty
        /// values.
        /// </summary>
        private sealed class DiscountedOrder : IOrder
        {
            public List<Discount> Discounts { get; } = new List<Discount>();
            public Guid Id => Guid.Empty;
            public int Number => 1;
            public decimal ResultSum => 0m;
            public IEnumerable<int?> FiscalChequeNumbers => null;
            public IEnumerable<IOrderRootItem> Items => null;
            public IEnumerable<IDiscountItem> AppliedDiscounts => Discounts;
            public IEnumerable<IPaymentItem> Payments => null;
            public IEnumerable<IPaymentItem> Donations => null;
        }

        /// <summary>
        /// One fixed line id, so every discount built by `On` applies to the same line.
        /// </summary>
        private static readonly Guid Line = Guid.NewGuid();
        private static readonly Product Burger = new Product { Name = "Burger", Unit = "pcs", Price = 10m };

        /// <summary>
        /// Creates a discount whose entire amount is charged to `Line`; a negative amount acts as a
        /// surcharge.
        /// </summary>
        private static Discount On(string name, decimal amount, bool rounding = false)
        {
            var discount = new Discount { Name = name, IsRounding = rounding };
            discount.SumByLine[Line] = amount;
            return discount;
        }

        private static Item Build(decimal quantity, decimal fullSum, decimal resultSum, params Discount[] discounts)
        {
            var order = new DiscountedOrder();
            order.Discounts.AddRange(discounts);
            // Builds an invoice line for 10-priced burgers with the given quantity, full sum and
            // result sum.
            return new ItemBuilder(new Articles(), new Taxes()).Build(order, Line, Burger, quantity, fullSum, resultSum);
        }

        [Fact]
        public void ANamedPercentDiscountIsSentWithItsSignAndTheSameSignedAmounts()
        {
            // 3 burgers, full sum 30, paid 26.99: percent 10 comes from the name, and the amount
            // 3.01 is 3 + 0.01 with the -0.5 surcharge left out; unit price is 26.99 / 3 = 8.9967
            // and total is the result sum.
            var item = Build(3m, 30m, 26.99m, On("Staff 10%", 3m), On("Rounding", 0.01m, rounding: true), On("Surcharge", -0.5m, rounding: true));
            Assert.Equal((10m, 3.01m, 8.9967m, 26.99m), (item.Discount, item.DiscountAmount, item.UnitPrice, item.TotalAmount));

            // A surcharge named +10% with amount -1 gives percent -10 and amount -1, both
            // negative.
            var surcharge = Build(1m, 10m, 11m, On("Service +10%", -1m));
            Assert.Equal((-10m, -1m), (surcharge.Discount, surcharge.DiscountAmount));
        }

        [Fact]
        public void OtherDiscountsGiveAPercentOfTheFullSumFromThePositiveAmounts()
        {
            // Amounts 10 + 5 = 15 count, the -2 tip does not; 15 of the full 60 is 25 percent.
            var item = Build(2m, 60m, 45m, On("Loyalty", 10m), On("Coupon 5%", 5m), On("Tip", -2m));
            Assert.Equal((25m, 15m), (item.Discount, item.DiscountAmount));

            // Zero quantity and zero sums still carry the amount of 1, with percent and unit price
            // left at 0.
            var free = Build(0m, 0m, 0m, On("Loyalty", 1m));
            Assert.Equal((0m, 1m, 0m), (free.Discount, free.DiscountAmount, free.UnitPrice));
        }

        [Fact]
        public void RefundLinesNegateQuantityAndTotalAndOpenPricesComeFromTheSum()
        {
            // Sale of 2 at 10 with sum 19, discount 5, increase 15 and discount sum 1.
            var sale = new ChequeSale { Amount = 2m, Price = 10m, Sum = 19m, Discount = 5m, Increase = 15m, DiscountSum = 1m };
            var refund = new Item(Guid.Empty, Burger, sale, "VAT_21", 21m, isRefund: true);
            // A refund flips quantity and total to -2 and -19, while unit price, percent and
            // discount amount keep their sign.
            Assert.Equal((-2m, -19m, 11m, 5m, 1m), (refund.Quantity, refund.TotalAmount, refund.UnitPrice, refund.Discount, refund.DiscountAmount));

            var open = new Item(Guid.Empty, new Product { Name = "Open", Unit = "pcs", CanSetOpenPrice = true }, sale, "VAT_21", 21m, isRefund: false);
            // An open-price product takes its unit price from sum / amount, 19 / 2 = 9.5.
            Assert.Equal((2m, 9.5m), (open.Quantity, open.UnitPrice));
            // An empty sale has amount 0, so deriving an open price divides by zero.
            Assert.Throws<DivideByZeroException>(() => new Item(Guid.Empty, new Product { Unit = "pcs", CanSetOpenPrice = true }, new ChequeSale(), "", 0m, false));
        }

        [Fact]
        public void TheBuyerFormNeedsItsSixRequiredFieldsAndDropsBlankOnes()
        {
            // Four of the six required fields are filled and the country has a default, so only
            // the city is missing.
            var form = new GuestInfoViewModel(new GuestData { Buyer = new Buyer { IdType = "Tin", IdNumber = "1", Name = "A", Address = "B" }, Note = "n" });
            Assert.Equal("MNE", form.Country);
            Assert.False(form.OkCommand.CanExecute(null));
            form.City = "C";
            Assert.True(form.OkCommand.CanExecute(null));
            // A whitespace-only country counts as missing.
            form.Country = " ";
            Assert.False(form.IsValid);

            // Clear sets the dialog result to Clear; the form data that follows keeps the id type
            // and note, and a whitespace-only Tic comes back as null, as does the country.
            form.ClearCommand.Execute(null);
            Assert.Equal(DialogAction.Clear, form.AcceptResult);
            form.Tic = "  ";
            var data = form.ToGuestData();
            Assert.Equal(("Tin", null, null, "n"), (data.Buyer.IdType, data.Buyer.Country, data.Buyer.Tic, data.Note));
            // A view model built without data defaults to Cancel.
            Assert.Equal(DialogAction.Cancel, new GuestInfoViewModel().AcceptResult);
        }
    }

    /// <summary>The register's payment type and tax bindings, as the front configures them.</summary>
    [Collection("front")]
    public class BindingRulesTests
    {
        private readonly FrontFixture _f;
        /// <summary>
        /// Resolved from the plug-in's container, so these checks use the real binding logic and
        /// the fixture's front data.
        /// </summary>
        private readonly ICacheRegisterInfoManager _bindings = DIContainer.Instance.GetService<ICacheRegisterInfoManager>();

        public BindingRulesTests(FrontFixture fixture)
        {
            _f = fixture;
            // Orders are reset before each test in this class.
            _f.ResetOrders();
        }

        private PaymentType Type(string name) => _f.Front.Data.PaymentTypes.Single(t => t.Name == name);

        [Fact]
        public void UnboundPaymentsFallBackToBankNoteOnlyWhenCash()
        {
            // A cheque payment with the given register id and cash flag, for the mapper overload.
            ChequePaymentMapper Payment(string registerId, bool isCash) =>
                new ChequePaymentMapper { Payment = new ChequePayment { PaymentRegisterId = registerId }, IsCash = isCash };
            // No register id on a cash payment falls back to BankNote; id 6 resolves to Account; a
            // blank id on non-cash and an unknown id 99, even on cash, are refused.
            Assert.Equal("BankNote", _bindings.GetPaymentTypeInfo(Payment(null, true)).Name);
            Assert.Equal("Account", _bindings.GetPaymentTypeInfo(Payment("6", false)).Name);
            Assert.Throws<PaymentActionFailedException>(() => _bindings.GetPaymentTypeInfo(Payment("", false)));
            Assert.Throws<PaymentActionFailedException>(() => _bindings.GetPaymentTypeInfo(Payment("99", true)));

            Assert.Equal("Card", _bindings.GetPaymentTypeInfo(Type("Card")).Name);
            // Unbinding both types: cash still falls back to BankNote, while the unbound card is a
            // configuration error.
            Type("Cash").FiscalRegisterPaymentTypeId = null;
            Type("Card").FiscalRegisterPaymentTypeId = null;
            Assert.Equal("BankNote", _bindings.GetPaymentTypeInfo(Type("Cash")).Name);
            Assert.Throws<PaymentTypeConfigurationException>(() => _bindings.GetPaymentTypeInfo(Type("Card")));
        }

        [Fact]
        public void ProductsWithoutABoundKnownTaxAreRefused()
        {
            var data = _f.Front.Data;
            // Product 1001 is bound to VAT_7 at 7 percent; product 9002 has no usable tax and is
            // refused.
            Assert.Equal(("VAT_7", 7m), _bindings.GetTaxInfo(data.ProductByNumber("1001")));
            Assert.Throws<NotSupportedException>(() => _bindings.GetTaxInfo(data.ProductByNumber("9002")));

            var unbound = new Product { TaxCategoryId = Guid.NewGuid() };
            Assert.Throws<NotSupportedException>(() => _bindings.GetTaxInfo(unbound));
            // Binding the category to tax id 99 is not enough, because that id is not a known
            // register tax, so the product is still refused.
            data.TaxBindings.Add(new TaxCategoryToFiscalRegisterTaxItem { TaxCategoryId = unbound.TaxCategoryId, TaxId = "99" });
            Assert.Throws<NotSupportedException>(() => _bindings.GetTaxInfo(unbound));
        }
    }
}
