// Part of the STAND-IN front program (see Front.cs): the data file and the front's data objects
// (products, users, payment types, orders and their items) as the API's types, held in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;

namespace FrontHost
{
    public class FrontData
    {
        public string DataStorageDirectory { get; set; }
        public string Culture { get; set; } = "en-US";
        public int? OpenSession { get; set; }
        public Guid CashierId { get; set; }
        /// <summary>Register setting name to value, laid over the factory's defaults.</summary>
        public Dictionary<string, string> RegisterSettings { get; set; } = new Dictionary<string, string>();
        public List<Product> Products { get; set; } = new List<Product>();
        public List<User> Users { get; set; } = new List<User>();
        public List<PaymentType> PaymentTypes { get; set; } = new List<PaymentType>();
        public List<TaxCategoryToFiscalRegisterTaxItem> TaxBindings { get; set; } = new List<TaxCategoryToFiscalRegisterTaxItem>();
        public List<Order> Orders { get; set; } = new List<Order>();
        public List<DeliveryOrder> DeliveryOrders { get; set; } = new List<DeliveryOrder>();

        public IEnumerable<Order> AllOrders => Orders.Concat(DeliveryOrders);

        /// <summary>Reads a data file; relative paths in it are taken from the file's folder.</summary>
        public static FrontData Load(string path)
        {
            var data = JsonConvert.DeserializeObject<FrontData>(File.ReadAllText(path));
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            data.DataStorageDirectory = Path.Combine(folder, data.DataStorageDirectory ?? "data");
            foreach (var key in data.RegisterSettings.Keys.Where(k => data.RegisterSettings[k].StartsWith("./")).ToList())
                data.RegisterSettings[key] = Path.Combine(folder, data.RegisterSettings[key].Substring(2));
            foreach (var order in data.AllOrders)
                order.Link(data);
            return data;
        }

        public Product ProductByNumber(string number) =>
            Products.FirstOrDefault(p => p.Number == number) ?? throw new ArgumentException($"No product {number}");
    }

    public class Product : IProduct
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public decimal Price { get; set; }
        public bool CanSetOpenPrice { get; set; }
        public string Unit { get; set; }
        public Guid? TaxCategoryId { get; set; }
        public IMeasuringUnit MeasuringUnit => new Named { Name = Unit };
        public ITaxCategory TaxCategory => TaxCategoryId is Guid id ? new Named { Id = id } : null;
    }

    public class Named : IMeasuringUnit, ITaxCategory, IDiscount, IDiscountType, ICafeSession
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public IDiscountType DiscountType => this;
    }

    public class User : IUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string TaxpayerId { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
        /// <summary>The register's binding of this type to a fiscal payment type id, if any.</summary>
        public string FiscalRegisterPaymentTypeId { get; set; }
        /// <summary>For a credit type: the counteragent the payment is put on.</summary>
        public Guid? CounteragentUserId { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public decimal Sum { get; set; }
        public IPaymentType Type { get; set; }
        public object AdditionalData { get; set; }
    }

    /// <summary>One line of the data file: a product (with modifiers), a compound item or a service.</summary>
    public class LineData
    {
        public string Product { get; set; }
        public string Service { get; set; }
        public decimal Amount { get; set; } = 1;
        public decimal? Price { get; set; }
        public bool Deleted { get; set; }
        public List<LineData> Modifiers { get; set; } = new List<LineData>();
        public LineData Primary { get; set; }
        public LineData Secondary { get; set; }
        public List<LineData> CommonModifiers { get; set; } = new List<LineData>();
    }

    /// <summary>A priced line of an order as the front sums it: full sum less the order's discount.</summary>
    public class OrderLine : IOrderModifierItem, IOrderCompoundItemComponent
    {
        /// <summary>
        /// A new id is made each time the data file is loaded, so line ids and the keys of
        /// Discount.SumByLine change from run to run, unlike the front, whose order item ids stay
        /// with the order.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public Product Product { get; set; }
        public bool Deleted { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal DiscountSum { get; set; }
        public decimal ResultSum => Price * Amount - DiscountSum;
        public List<OrderLine> Modifiers { get; } = new List<OrderLine>();
        IProduct IOrderModifierItem.Product => Product;
        IProduct IOrderCompoundItemComponent.Product => Product;
        IEnumerable<IOrderModifierItem> IOrderCompoundItemComponent.Modifiers => Modifiers;
    }

    public class ProductLine : OrderLine, IOrderProductItem
    {
        IProduct IOrderProductItem.Product => Product;
        IEnumerable<IOrderModifierItem> IOrderProductItem.AssignedModifiers => Modifiers;
    }

    public class ServiceLine : OrderLine, IOrderServiceItem
    {
        IProduct IOrderServiceItem.Service => Product;
        decimal IOrderServiceItem.Cost => Price;
    }

    public class CompoundItem : IOrderCompoundItem
    {
        public bool Deleted { get; set; }
        public decimal Amount { get; set; }
        public OrderLine Primary { get; set; }
        public OrderLine Secondary { get; set; }
        public List<OrderLine> CommonModifiers { get; } = new List<OrderLine>();
        IOrderCompoundItemComponent IOrderCompoundItem.PrimaryComponent => Primary;
        IOrderCompoundItemComponent IOrderCompoundItem.SecondaryComponent => Secondary;
        IReadOnlyList<IOrderModifierItem> IOrderCompoundItem.CommonModifiers => CommonModifiers;
    }

    public class Discount : IDiscountItem
    {
        public string Name { get; set; }
        public decimal Percent { get; set; }
        public bool IsRounding { get; set; }
        public Dictionary<Guid, decimal> SumByLine { get; } = new Dictionary<Guid, decimal>();
        IDiscount IDiscountItem.Discount => new Named { Name = Name };
        IReadOnlyDictionary<Guid, decimal> IDiscountItem.DiscountSumByOrderItemId => SumByLine;
    }

    public class Order : IOrder
    {
        private readonly List<IOrderRootItem> _items = new List<IOrderRootItem>();

        public Guid Id { get; set; }
        public int Number { get; set; }
        public List<LineData> Items { get; set; } = new List<LineData>();
        public Discount Discount { get; set; }
        public CustomerDetailsInfo Customer { get; set; }
        public List<PaymentItem> Payments { get; } = new List<PaymentItem>();
        public List<int?> FiscalChequeNumbers { get; } = new List<int?>();
        /// <summary>Root item index of each priced line, in the order the lines are sold.</summary>
        public List<(int Root, OrderLine Line)> Lines { get; } = new List<(int, OrderLine)>();
        public decimal ResultSum => Lines.Sum(l => l.Line.ResultSum);

        /// <summary>The priced lines of the given root items (1-based), or of all when null.</summary>
        public List<OrderLine> LinesOf(IEnumerable<int> rootItems) =>
            Lines.Where(l => rootItems == null || rootItems.Contains(l.Root + 1)).Select(l => l.Line).ToList();

        IEnumerable<IOrderRootItem> IOrder.Items => _items;
        IEnumerable<IDiscountItem> IOrder.AppliedDiscounts => Discount == null ? new IDiscountItem[0] : new IDiscountItem[] { Discount };
        IEnumerable<IPaymentItem> IOrder.Payments => Payments;
        /// <summary>
        /// Donations is always empty here, whatever payments the order holds, whereas the front
        /// lists an order's donation payments there.
        /// </summary>
        IEnumerable<IPaymentItem> IOrder.Donations => new IPaymentItem[0];
        IEnumerable<int?> IOrder.FiscalChequeNumbers => FiscalChequeNumbers;

        internal void Link(FrontData data)
        {
            foreach (var item in Items)
            {
                var root = _items.Count;
                OrderLine Line(LineData d, decimal amount, bool deleted, OrderLine line = null)
                {
                    line ??= new OrderLine();
                    line.Product = data.ProductByNumber(d.Product ?? d.Service);
                    line.Amount = amount;
                    line.Price = d.Price ?? line.Product.Price;
                    line.Deleted = deleted || d.Deleted;
                    if (Discount != null && !line.Deleted)
                    {
                        line.DiscountSum = Math.Round(line.Price * line.Amount * Discount.Percent / 100m, 2);
                        Discount.SumByLine[line.Id] = line.DiscountSum;
                    }
                    if (!line.Deleted) Lines.Add((root, line));
                    foreach (var m in d.Modifiers)
                        line.Modifiers.Add(Line(m, m.Amount * amount, line.Deleted));
                    return line;
                }

                if (item.Primary != null)
                {
                    var compound = new CompoundItem { Amount = item.Amount, Deleted = item.Deleted };
                    compound.Primary = Line(item.Primary, item.Amount, item.Deleted);
                    if (item.Secondary != null) compound.Secondary = Line(item.Secondary, item.Amount, item.Deleted);
                    compound.CommonModifiers.AddRange(item.CommonModifiers.Select(m => Line(m, m.Amount * item.Amount, item.Deleted)));
                    _items.Add(compound);
                }
                else
                {
                    _items.Add((IOrderRootItem)Line(item, item.Amount, false, item.Service != null ? new ServiceLine() : new ProductLine()));
                }
            }
        }
    }

    public class DeliveryOrder : Order, IDeliveryOrder { }

    public class OrderPayScreen : IOrderPayScreen
    {
        public IOrder Order { get; set; }
    }

    public class DeliveryOrderEditScreen : IDeliveryOrderEditScreen
    {
        public IDeliveryOrder Order { get; set; }
    }

    public class CashRegisterInfo : ICashRegisterInfo
    {
        public IEnumerable<TaxCategoryToFiscalRegisterTaxItem> TaxCategoryToFiscalRegisterTaxItems { get; set; }
        public IEnumerable<PaymentTypeToFiscalRegisterPaymentTypeId> PaymentTypeToFiscalRegisterPaymentTypeIds { get; set; }
    }
}
