// Part of the STAND-IN front program (see Front.cs): plain in-memory versions of the services
// that the front hands to its plug-ins through PluginContext.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Devices;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace FrontHost
{
    public enum Screen { PaymentScreen, DeliveryOrderEditScreen, ClosedOrderScreen, PluginsMenu }

    /// <summary>A button a plug-in added; Press runs its callback as the front does on a click.</summary>
    public class Button
    {
        public Guid Id { get; } = Guid.NewGuid();
        public Screen Screen { get; set; }
        public string Caption { get; set; }
        public bool IsChecked { get; set; }
        public Action<Order> Press { get; set; }
        public override string ToString() => $"{Screen}: '{Caption}'{(IsChecked ? " [highlighted]" : "")}";
    }

    public class Log : ILog
    {
        private readonly TextWriter _out;
        private readonly TextWriter _file;
        public List<string> Warnings { get; } = new List<string>();

        public Log(TextWriter @out, string file)
        {
            _out = @out;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            _file = TextWriter.Synchronized(new StreamWriter(file, true) { AutoFlush = true });
        }

        public void Info(string message) => _file.WriteLine("INFO  " + message);

        public void Warn(string message)
        {
            lock (Warnings) Warnings.Add(message);
            _file.WriteLine("WARN  " + message);
            _out.WriteLine("[warning] " + message);
        }

        public void Error(string message)
        {
            _file.WriteLine("ERROR " + message);
            _out.WriteLine("[error] " + message);
        }
    }

    public class TerminalSettings : ITerminalSettings
    {
        public CultureInfo Culture { get; set; }
        public CultureInfo UICulture { get; set; }
    }

    public class NotificationService : INotificationService
    {
        public Subject<(CultureInfo, CultureInfo)> CultureChanged { get; } = new Subject<(CultureInfo, CultureInfo)>();
        public Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)> NavigatingToPayment { get; } =
            new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        public Subject<IScreen> Screens { get; } = new Subject<IScreen>();

        public IObservable<(CultureInfo, CultureInfo)> CurrentCultureChanged => CultureChanged;
        public IObservable<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)> NavigatingToPaymentScreen => NavigatingToPayment;
        public IObservable<IScreen> ScreenChanged => Screens;
    }

    /// <summary>Asks the cashier for a number on the console; an empty or unreadable answer cancels.</summary>
    public class ViewManager : IViewManager
    {
        private readonly TextReader _in;
        private readonly TextWriter _out;

        public ViewManager(TextReader @in, TextWriter @out)
        {
            _in = @in;
            _out = @out;
        }

        public IInputDialogResult ShowInputDialog(string title, InputDialogTypes type)
        {
            _out.Write(title + ": ");
            // The dialog type is ignored and a number is always read, unlike the front, which
            // shows a dialog of the requested type.
            return int.TryParse(_in.ReadLine()?.Trim(), out var number) ? new NumberInputDialogResult { Number = number } : null;
        }
    }

    public class ConsolePrinter : IPrinterRef, IReceiptPrinter { }

    public class OperationService : IOperationService, IIntegrationService
    {
        private readonly Front _front;
        private readonly Dictionary<string, string> _customData = new Dictionary<string, string>();

        public OperationService(Front front) => _front = front;

        public List<ICashRegisterFactory> CashRegisterFactories { get; } = new List<ICashRegisterFactory>();
        public List<IChequeTaskProcessor> ChequeTaskProcessors { get; } = new List<IChequeTaskProcessor>();
        public List<Button> Buttons { get; } = new List<Button>();
        private FrontData Data => _front.Data;

        private IDisposable Keep<T>(List<T> list, T item)
        {
            list.Add(item);
            return Disposable.Create(() => list.Remove(item));
        }

        public IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory) => Keep(CashRegisterFactories, factory);
        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor) => Keep(ChequeTaskProcessors, processor);

        public ITerminalSettings GetHostTerminalSettings()
        {
            var culture = CultureInfo.GetCultureInfo(Data.Culture);
            return new TerminalSettings { Culture = culture, UICulture = culture };
        }

        public string GetDataStorageDirectoryPath() => Data.DataStorageDirectory;

        public ICashRegisterInfo GetCashRegisterInfoById(Guid cashRegisterId)
        {
            if (cashRegisterId != _front.DeviceId)
                throw new InvalidOperationException($"No cash register {cashRegisterId}");
            return new CashRegisterInfo
            {
                TaxCategoryToFiscalRegisterTaxItems = Data.TaxBindings,
                PaymentTypeToFiscalRegisterPaymentTypeIds = Data.PaymentTypes
                    .Where(t => t.FiscalRegisterPaymentTypeId != null)
                    .Select(t => new PaymentTypeToFiscalRegisterPaymentTypeId { PaymentType = t, FiscalRegisterPaymentTypeId = t.FiscalRegisterPaymentTypeId })
                    .ToList()
            };
        }

        /// <summary>
        /// The cashRegister argument is ignored and the session is only the number kept in the
        /// data, unlike the front, which looks up the session of the given register.
        /// </summary>
        public ICafeSession TryGetCafeSessionByCashRegister(ICashRegisterInfo cashRegister) =>
            Data.OpenSession is int number ? new Named { Number = number } : null;

        public IOrder TryGetOrderById(Guid orderId) => Data.AllOrders.FirstOrDefault(o => o.Id == orderId);
        public IOrder GetOrderById(Guid orderId) => TryGetOrderById(orderId) ?? throw new InvalidOperationException($"No order {orderId}");
        public IProduct GetProductById(Guid productId) =>
            Data.Products.FirstOrDefault(p => p.Id == productId) ?? throw new InvalidOperationException($"No product {productId}");
        public IUser TryGetUserById(Guid userId) => Data.Users.FirstOrDefault(u => u.Id == userId);
        /// <summary>
        /// Only FirstName is filled in this stub, unlike the front, which gives the user's whole
        /// name.
        /// </summary>
        public UserFullName GetUserFullName(IUser user) => new UserFullName { FirstName = ((User)user).FirstName };

        public void AddOrUpdateCustomData(string key, string value) => _customData[key] = value;
        public string TryGetCustomData(string key) => _customData.TryGetValue(key, out var value) ? value : null;
        public bool TryRemoveCustomData(string key) => _customData.Remove(key);

        public IPrinterRef GetReportPrinter() => new ConsolePrinter();

        public Document GetReportMarkupById(string markupId, ICashRegisterInfo cashRegister)
        {
            if (markupId != "X_REPORT")
                throw new InvalidOperationException($"No report markup {markupId}");
            var paid = Data.AllOrders.Where(o => o.FiscalChequeNumbers.Count > 0).ToList();
            return new Document
            {
                Markup = $"X REPORT  session {(Data.OpenSession?.ToString() ?? "closed")}  orders {paid.Count}  sum {paid.Sum(o => o.ResultSum)}"
            };
        }

        /// <summary>
        /// The printer and synchronously arguments are ignored and the markup only goes to the
        /// console, unlike the front, which sends the document to that printer.
        /// </summary>
        public void Print(IPrinterRef printer, Document document, bool synchronously) => _front.Out.WriteLine("[report printer] " + document.Markup);

        private (Button, IDisposable) AddButton(Screen screen, string caption, bool isChecked)
        {
            var button = new Button { Screen = screen, Caption = caption, IsChecked = isChecked };
            return (button, Keep(Buttons, button));
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback)
        {
            var (button, added) = AddButton(Screen.PluginsMenu, caption, false);
            button.Press = _ => callback((_front.ViewManager, new ConsolePrinter()));
            return added;
        }

        public IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IViewManager, IOrder, ICashRegisterInfo)> callback)
        {
            var (button, added) = AddButton(Screen.ClosedOrderScreen, caption, false);
            button.Press = order => callback((_front.ViewManager, order, GetCashRegisterInfoById(_front.DeviceId)));
            return added;
        }

        public (Guid, IDisposable) AddButtonToPaymentScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IOrder, IOperationService, IViewManager, (Guid, string, bool, string))> callback, string iconGeometry = null)
        {
            // isEnabled is ignored, so the button can always be pressed, unlike the front, which
            // shows a disabled button that cannot be clicked.
            var (button, added) = AddButton(Screen.PaymentScreen, caption, isChecked);
            button.Press = order => callback((order, this, _front.ViewManager, (button.Id, button.Caption, button.IsChecked, iconGeometry)));
            return (button.Id, added);
        }

        public (Guid, IDisposable) AddButtonToDeliveryOrderEditScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IDeliveryOrder, IOperationService, IViewManager, (Guid, string, bool, string))> callback, string iconGeometry = null)
        {
            var (button, added) = AddButton(Screen.DeliveryOrderEditScreen, caption, isChecked);
            button.Press = order => callback(((DeliveryOrder)order, this, _front.ViewManager, (button.Id, button.Caption, button.IsChecked, iconGeometry)));
            return (button.Id, added);
        }

        public void UpdatePaymentScreenButtonState(Guid buttonId, string caption, bool? isChecked) => UpdateButton(buttonId, caption, isChecked);
        public void UpdateDeliveryOrderEditScreenButtonState(Guid buttonId, string caption, bool? isChecked) => UpdateButton(buttonId, caption, isChecked);

        private void UpdateButton(Guid buttonId, string caption, bool? isChecked)
        {
            var button = Buttons.FirstOrDefault(b => b.Id == buttonId) ?? throw new InvalidOperationException($"No button {buttonId}");
            button.Caption = caption ?? button.Caption;
            button.IsChecked = isChecked ?? button.IsChecked;
            _front.Out.WriteLine("[button] " + button);
        }
    }
}
