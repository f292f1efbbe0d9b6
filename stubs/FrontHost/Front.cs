// STAND-IN for the front program, which can't be had here. It does the front's part and no more:
// hands its in-memory services to the plug-in through PluginContext, constructs the plug-in as
// the front does, creates a cash register through the registered factory, and turns each front
// action (a cheque, a pay-in, a report, a button press, a screen change...) into the calls that
// the front makes on what the plug-in registered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Devices;

namespace FrontHost
{
    public class Front
    {
        public Front(FrontData data, TextReader @in, TextWriter @out)
        {
            Data = data;
            Out = @out;
            Operations = new OperationService(this);
            Notifications = new NotificationService();
            ViewManager = new ViewManager(@in, @out);
            Log = new Log(@out, Path.Combine(data.DataStorageDirectory, "front.log"));
            PluginContext.Operations = Operations;
            PluginContext.Notifications = Notifications;
            PluginContext.Integration = Operations;
            PluginContext.Log = Log;
            PluginContext.ShutdownHandler = reason =>
            {
                Out.WriteLine("[shutdown] " + reason);
                IsShutDown = true;
            };
        }

        public FrontData Data { get; set; }
        public TextWriter Out { get; }
        public OperationService Operations { get; }
        public NotificationService Notifications { get; }
        public ViewManager ViewManager { get; }
        public Log Log { get; }
        public bool IsShutDown { get; private set; }
        public Guid DeviceId { get; } = Guid.NewGuid();
        public IFrontPlugin Plugin { get; private set; }
        public ICashRegister Register { get; private set; }
        public CashRegisterSettings Settings { get; private set; }

        /// <summary>Loads the plug-in assembly from this program's folder and constructs its plug-in class.</summary>
        public IFrontPlugin LoadPlugin()
        {
            var folder = Path.GetDirectoryName(typeof(Front).Assembly.Location);
            var assembly = Assembly.LoadFrom(Path.Combine(folder, "Resto.Front.Api.MivoFen.dll"));
            var type = assembly.GetTypes().Single(t => typeof(IFrontPlugin).IsAssignableFrom(t) && !t.IsAbstract);
            return Plugin = (IFrontPlugin)Activator.CreateInstance(type);
        }

        /// <summary>The front's unload: the register it created first, then the plug-in.</summary>
        public void UnloadPlugin()
        {
            (Register as IDisposable)?.Dispose();
            Plugin.Dispose();
        }

        /// <summary>Creates the register from the factory's defaults with the data file's values, then Setup and Start.</summary>
        public ICashRegister CreateRegister()
        {
            var factory = Operations.CashRegisterFactories.Single();
            var typed = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            Settings = JsonConvert.DeserializeObject<CashRegisterSettings>(JsonConvert.SerializeObject(factory.DefaultDeviceSettings, typed), typed);
            Settings.DeviceId = DeviceId;
            foreach (var value in Data.RegisterSettings)
                SetSetting(value.Key, value.Value);
            Register = factory.Create(DeviceId, Settings);
            Register.Setup(Settings);
            Register.Start();
            return Register;
        }

        public void SetSetting(string name, string value)
        {
            switch (Settings.Settings.Single(s => s.Name == name))
            {
                case DeviceStringSetting s: s.Value = value; break;
                case DeviceBooleanSetting b: b.Value = bool.Parse(value); break;
                case DeviceNumberSetting n: n.Value = decimal.Parse(value, CultureInfo.InvariantCulture); break;
            }
        }

        /// <summary>Changes one register setting as the front's device settings screen does.</summary>
        public void ChangeSetting(string name, string value)
        {
            SetSetting(name, value);
            Register.Setup(Settings);
        }

        public User Cashier => Data.Users.Single(u => u.Id == Data.CashierId);

        public Order OrderByNumber(int number) =>
            Data.AllOrders.FirstOrDefault(o => o.Number == number) ?? throw new ArgumentException($"No order {number}");

        private PaymentType PaymentTypeByName(string name) =>
            Data.PaymentTypes.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException($"No payment type {name}");

        /// <summary>
        /// A cheque as the front builds it from an order: its priced lines as sales, cash-kind
        /// payments as cash and the others as card payments, then the cheque task processors'
        /// BeforeDoChequeAction and the register's DoCheque.
        /// </summary>
        public CashRegisterResult DoCheque(Order order, bool isRefund, IEnumerable<(string Type, decimal Sum)> payments,
            IEnumerable<int> rootItems = null, bool pastOrder = false)
        {
            var lines = order.LinesOf(rootItems);
            var paid = payments.Select(p => (Type: PaymentTypeByName(p.Type), p.Sum)).ToList();
            var task = new ChequeTask
            {
                Id = Guid.NewGuid(),
                OrderId = pastOrder ? Guid.NewGuid() : order.Id,
                CashierId = Data.CashierId,
                IsRefund = isRefund,
                ResultSum = lines.Sum(l => l.ResultSum),
                CustomerDetailsInfo = order.Customer,
                Sales = lines.Select(l => new ChequeSale
                {
                    ProductId = l.Product.Id,
                    Amount = l.Amount,
                    Price = l.Price,
                    Sum = l.ResultSum,
                    Discount = order.Discount?.Percent,
                    DiscountSum = l.DiscountSum
                }).ToList()
            };
            foreach (var (type, sum) in paid)
            {
                var payment = new ChequePayment { Sum = sum, PaymentRegisterId = type.FiscalRegisterPaymentTypeId };
                (type.Kind == PaymentTypeKind.Cash ? task.CashPayments : task.CardPayments).Add(payment);
            }
            task.CashPayment = task.CashPayments.Sum(p => p.Sum);
            if (!isRefund)
            {
                order.Payments.Clear();
                order.Payments.AddRange(paid.Select(p => new PaymentItem
                {
                    Sum = p.Sum,
                    Type = p.Type,
                    AdditionalData = p.Type.CounteragentUserId is Guid id ? new CreditPaymentItemAdditionalData { CounteragentUserId = id } : null
                }));
            }

            var info = Operations.GetCashRegisterInfoById(DeviceId);
            foreach (var processor in Operations.ChequeTaskProcessors)
                processor.BeforeDoChequeAction(task, info, new CashRegisterChequeExtensions { PastOrderId = order.Id }, ViewManager);
            var result = Register.DoCheque(task, ViewManager, null, Operations);
            if (!isRefund)
                order.FiscalChequeNumbers.Add(result.DocumentNumber);
            return result;
        }

        /// <summary>The order's payment screen: the front raises navigating-to-payment, then the screen change.</summary>
        public void ShowPaymentScreen(Order order)
        {
            Notifications.NavigatingToPayment.OnNext((order, null, Operations, ViewManager, null));
            Notifications.Screens.OnNext(new OrderPayScreen { Order = order });
        }

        public void ShowDeliveryOrderEditScreen(DeliveryOrder order) =>
            Notifications.Screens.OnNext(new DeliveryOrderEditScreen { Order = order });

        public void Press(string caption, Order order, Screen? screen = null)
        {
            var button = Operations.Buttons.FirstOrDefault(b => b.Caption == caption && (screen == null || b.Screen == screen))
                         ?? throw new ArgumentException($"No button '{caption}'");
            button.Press(order);
        }

        /// <summary>The front's culture change; null for both means the terminal's own culture.</summary>
        public void ChangeCulture(string name)
        {
            var culture = name == null ? null : CultureInfo.GetCultureInfo(name);
            Notifications.CultureChanged.OnNext((culture, culture));
        }
    }
}
