// The STAND-IN front program's start (see Front.cs): FrontHost.exe [data file], then one typed
// command per front action; 'help' lists them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;

namespace FrontHost
{
    public static class Program
    {
        private const string Help = @"commands:
  info | status | params | query | data | drawer | start | stop | remove
  open-session | x-report | z-report | bill ORDER
  sale ORDER TYPE SUM [TYPE SUM ...]        e.g. sale 1 Cash 20 Card 10
  refund ORDER [past] [ITEM ...]            whole order, or only its root items ITEM (1-based);
                                            past: the order is found through the past-order id
  pay-in SUM | pay-out SUM
  buttons | press SCREEN CAPTION [ORDER]    SCREEN: payment, delivery, closed or menu;
                                            CAPTION in quotes when it has spaces
  payment-screen ORDER | delivery-screen ORDER
  set SETTING VALUE | culture NAME|default | quit";

        public static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "front-data.json");
            // The plug-in's own host logs to the console; only its warnings belong on this one.
            Environment.SetEnvironmentVariable("Logging__LogLevel__Default", "Warning");
            var front = new Front(FrontData.Load(path), Console.In, Console.Out);
            front.LoadPlugin();
            if (front.IsShutDown)
                return 1;
            front.CreateRegister();
            Console.WriteLine($"plug-in loaded; register '{front.Register.DeviceName}' {front.Register.GetDeviceInfo().State}");
            Console.WriteLine(Help);
            string line;
            while (!front.IsShutDown && (line = Console.ReadLine()) != null)
            {
                var words = Split(line);
                if (words.Length == 0) continue;
                if (words[0] == "quit")
                {
                    front.UnloadPlugin();
                    Console.WriteLine($"plug-in disposed; registered factories {front.Operations.CashRegisterFactories.Count}, " +
                                      $"cheque task processors {front.Operations.ChequeTaskProcessors.Count}, buttons {front.Operations.Buttons.Count}");
                    return 0;
                }
                try
                {
                    var result = Run(front, words);
                    if (result != null)
                        Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented, new Newtonsoft.Json.Converters.StringEnumConverter()));
                }
                catch (Exception e)
                {
                    var inner = e is AggregateException a ? a.GetBaseException() : e;
                    Console.WriteLine($"error: {inner.GetType().Name}: {inner.Message}");
                }
            }
            return 0;
        }

        private static string[] Split(string line) =>
            line.Split('"').SelectMany((part, i) => i % 2 == 1 ? new[] { part } : part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();

        private static decimal Sum(string text) => decimal.Parse(text, CultureInfo.InvariantCulture);

        private static object Run(Front front, string[] w)
        {
            var register = front.Register;
            IUser cashier = front.Cashier;
            Order Order(int i) => front.OrderByNumber(int.Parse(w[i]));
            switch (w[0])
            {
                case "help": Console.WriteLine(Help); return null;
                case "info": return register.GetDeviceInfo();
                case "status": return register.GetCashRegisterStatus(new GetCashRegisterStatusTask());
                case "params": return register.GetCashRegisterDriverParameters();
                case "query": return register.GetQueryInfo();
                case "data": return register.GetCashRegisterData();
                case "drawer":
                    register.OpenDrawer(cashier, front.ViewManager);
                    return new { opened = register.IsDrawerOpened() };
                case "start": register.Start(); return register.GetDeviceInfo().State.ToString();
                case "stop": register.Stop(); return register.GetDeviceInfo().State.ToString();
                case "remove": register.RemoveDevice(); return "removed";
                case "open-session":
                    var opened = register.DoOpenSession(new OpenSessionTask(), cashier, front.ViewManager);
                    front.Data.OpenSession = opened.SessionNumber;
                    return opened;
                case "x-report": return register.DoXReport(new XReportTask(), cashier, front.ViewManager);
                case "z-report":
                    var session = front.Operations.TryGetCafeSessionByCashRegister(null);
                    var closed = register.DoZReport(session, new ZReportTask(), cashier, front.ViewManager);
                    front.Data.OpenSession = null;
                    return closed;
                // Order(1) only checks that the order number exists, and the BillTask handed to
                // the register is new and empty, unlike the front, where a bill is printed for a
                // chosen order.
                case "bill": Order(1); return register.DoBillCheque(new BillTask(), front.ViewManager);
                case "sale":
                    var payments = Enumerable.Range(0, (w.Length - 2) / 2).Select(i => (w[2 + 2 * i], Sum(w[3 + 2 * i])));
                    return front.DoCheque(Order(1), false, payments);
                case "refund":
                    var order = Order(1);
                    var past = w.Contains("past");
                    var items = w.Skip(2).Where(x => x != "past").Select(int.Parse).ToList();
                    var rootItems = items.Count == 0 ? null : items;
                    var type = order.Payments.FirstOrDefault()?.Type as PaymentType ?? front.Data.PaymentTypes.First();
                    return front.DoCheque(order, true, new[] { (type.Name, order.LinesOf(rootItems).Sum(l => l.ResultSum)) }, rootItems, past);
                case "pay-in": return register.DoPayIn(new PayInTask { Sum = Sum(w[1]) }, cashier, front.ViewManager);
                case "pay-out": return register.DoPayOut(new PayOutTask { Sum = Sum(w[1]) }, cashier, front.ViewManager);
                case "buttons": return front.Operations.Buttons.Select(b => b.ToString()).ToList();
                case "press":
                    var screens = new[] { "payment", "delivery", "closed", "menu" };
                    front.Press(w[2], w.Length > 3 ? Order(3) : null, (Screen)Array.IndexOf(screens, w[1]));
                    return null;
                case "payment-screen": front.ShowPaymentScreen(Order(1)); return null;
                case "delivery-screen": front.ShowDeliveryOrderEditScreen((DeliveryOrder)Order(1)); return null;
                case "set": front.ChangeSetting(w[1], w[2]); return register.GetDeviceInfo().State.ToString();
                case "culture":
                    front.ChangeCulture(w[1] == "default" ? null : w[1]);
                    return $"{CultureInfo.CurrentCulture.Name} / {CultureInfo.CurrentUICulture.Name}";
                default: return $"unknown command '{w[0]}'; try help";
            }
        }
    }
}
