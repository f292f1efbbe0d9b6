/*
 * Invoice request model. ChequeRequest carries the print, email and receipt options around an
 * Invoicerequest, which holds the issuing user, the invoice type and kind, an optional buyer and
 * note, an optional corrective reference, the payments and the line items. Item builds one line
 * from a product and a cheque sale. It picks a unit price by whether the product takes an open
 * price, and it negates quantity and total for refunds.
 */
using System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice
{
    sealed class ChequeRequest
    {
        public bool print { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Both receipt defaults apply unless the caller overrides them.
        /// </summary>
        public string receiptLayout { get; set; } = "Invoice";
        public string receiptImageFormat { get; set; } = "Pdf";
        /// <summary>
        /// Left null for a normal invoice.
        /// </summary>
        public int? correctInvoiceId { get; set; }
        public Invoicerequest invoiceRequest { get; set; }
    }

    public class Invoicerequest
    {
        public Guid issuedBy { get; set; }
        public string invoiceType { get; set; }
        public string invoiceKind { get; set; }
        public Buyer buyer { get; set; }
        public string note { get; set; }
        /// <summary>
        /// Only set when this invoice corrects another one, which it references by iic and issue
        /// time.
        /// </summary>
        public CorrectiveInvoice correctiveInvoice { get; set; }
        public Payment[] payment { get; set; }
        public Item[] items { get; set; }
    }
    
    /// <summary>
    /// Buyer identity sent with an invoice. The JSON names come from the attributes, not from the
    /// PascalCase property names.
    /// </summary>
    public class Buyer
    {
        [Newtonsoft.Json.JsonProperty("idType")]
        public string IdType { get; set; }
        
        [Newtonsoft.Json.JsonIgnore]
        private string _idNumber;

        /// <summary>
        /// There was a problem when, for some reason, the Code property of the counteragent had whitespaces at its end and the system saved it without hesitation, but then, after several hours or days, all fiscal invoice generations returned an error.
        /// To prevent this anomalous, and somewhat rare at times, behaviour we simply trim the property when assigning its value.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("idNumber")]
        public string IdNumber { get => _idNumber; set => _idNumber = value?.Trim(); }
        
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
        
        [Newtonsoft.Json.JsonProperty("address")]
        public string Address { get; set; }
        
        [Newtonsoft.Json.JsonProperty("city")]
        public string City { get; set; }
        
        [Newtonsoft.Json.JsonProperty("country")]
        public string Country { get; set; }
        
        [Newtonsoft.Json.JsonProperty("tic")]
        public string Tic { get; set; }
    }

    public class CorrectiveInvoice
    {
        public CorrectiveInvoice() { }
        
        public CorrectiveInvoice(
            string iicReference,
            DateTime issueDateTime,
            string correctiveInvoiceType)
        {
            this.iicReference = iicReference;
            this.issueDateTime = issueDateTime;
            this.correctiveInvoiceType = correctiveInvoiceType;
        }
        
        public string iicReference { get; set; }
        public DateTime issueDateTime { get; set; }
        public string correctiveInvoiceType { get; set; }
    }

    public class Payment
    {
        public decimal amount { get; set; }
        public string paymentType { get; set; }
    }

    public class Item
    {
        /// <summary>
        /// Number of decimal places kept in the final unit price.
        /// </summary>
        private const int Decimals = 4;
        public Item() { }

        /// <summary>
        /// A null sale Amount, Sum, Discount or DiscountSum becomes 0. For a refund, with Amount 2
        /// and Sum 10, this gives Quantity -2 and TotalAmount -10. Discount and DiscountAmount keep
        /// their sign.
        /// </summary>
        public Item(Guid articleId,
                    Resto.Front.Api.Data.Assortment.IProduct product,
                    Resto.Front.Api.Data.Device.Tasks.ChequeSale sale,
                    string taxLabel,
                    decimal taxRate,
                    bool isRefund)
        {
            int quantityFactor = isRefund ? -1 : 1;

            ArticleUuid = articleId;
            Name = product.Name;
            Uom = product.MeasuringUnit.Name;
            Label = taxLabel;
            TaxRate = taxRate;
            UnitPrice = GetUnitPrice(product, sale);
            Quantity = quantityFactor * sale.Amount.GetValueOrDefault();
            Discount = sale.Discount.GetValueOrDefault();
            DiscountAmount = sale.DiscountSum.GetValueOrDefault();
            TotalAmount = quantityFactor * sale.Sum.GetValueOrDefault();
        }

        /// <summary>
        /// For a fixed-price product, the sale Price is rounded to 2 places and adjusted by
        /// Increase minus Discount, read as percents. For example, Price 10, Increase 10 and
        /// Discount 5 give 10 × 1.05 = 10.5. For an open-price product, the price is Sum divided by
        /// Amount, with no adjustment. For example, 25 / 3 gives 8.33. This path needs a non-zero
        /// Amount, because zero or null throws DivideByZeroException.
        /// </summary>
        private static decimal GetUnitPrice(
            Resto.Front.Api.Data.Assortment.IProduct product,
            Resto.Front.Api.Data.Device.Tasks.ChequeSale sale)
        {
            decimal priceIncrease = 0;
            decimal priceWithoutTax;

            if (!product.CanSetOpenPrice)
            {
                priceIncrease = sale.Increase.GetValueOrDefault() - sale.Discount.GetValueOrDefault();
                priceWithoutTax = Math.Round(sale.Price.GetValueOrDefault(), 2);
            }
            else
            {
                priceWithoutTax = Math.Round(sale.Sum.GetValueOrDefault() / sale.Amount.GetValueOrDefault(), 2);
            }

            // The 2-place rounding of the base price happens first. Only the adjusted result keeps
            // 4 places.
            return Math.Round(priceWithoutTax * (1 + (priceIncrease / 100)), Decimals);
        }
        
        [Newtonsoft.Json.JsonProperty("articleUuid")]
        public Guid ArticleUuid { get; set; }
        
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
        
        [Newtonsoft.Json.JsonProperty("uom")]
        public string Uom { get; set; }
        
        [Newtonsoft.Json.JsonProperty("label")]
        public string Label { get; set; }
        
        [Newtonsoft.Json.JsonProperty("taxRate")]
        public decimal TaxRate { get; set; }
        
        [Newtonsoft.Json.JsonProperty("unitPrice")]
        public decimal UnitPrice { get; set; }
        
        [Newtonsoft.Json.JsonProperty("quantity")]
        public decimal Quantity { get; set; }
        
        [Newtonsoft.Json.JsonProperty("discount")]
        public decimal Discount { get; set; }
        
        [Newtonsoft.Json.JsonProperty("discountAmount")]
        public decimal DiscountAmount { get; set; }
        
        [Newtonsoft.Json.JsonProperty("totalAmount")]
        public decimal TotalAmount { get; set; }
    }
}
