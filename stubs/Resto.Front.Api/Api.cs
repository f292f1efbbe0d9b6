// STAND-IN for the front program's API assembly, Resto.Front.Api, which no registry serves.
// It holds only the types and members that the plug-in calls (and that the front calls on what
// the plug-in registers), written from those callers: interfaces stay interfaces, data classes
// carry the properties the callers read or set. It does no work of its own; the in-memory
// services that a front would hand in live in stubs/FrontHost.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Devices;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }

    /// <summary>What the front hands to its plug-ins; the front sets it before it loads them.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
        public static ILog Log { get; internal set; }
        public static IIntegrationService Integration { get; internal set; }
        internal static Action<string> ShutdownHandler { get; set; }

        public static void Shutdown(string reason) => ShutdownHandler?.Invoke(reason);
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface IIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    public interface ITerminalSettings
    {
        CultureInfo Culture { get; }
        CultureInfo UICulture { get; }
    }

    public interface IOperationDataContext { }

    public interface INotificationService
    {
        IObservable<(CultureInfo, CultureInfo)> CurrentCultureChanged { get; }
        IObservable<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)> NavigatingToPaymentScreen { get; }
        IObservable<IScreen> ScreenChanged { get; }
    }

    public interface IOperationService
    {
        IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory);
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);
        ITerminalSettings GetHostTerminalSettings();

        ICashRegisterInfo GetCashRegisterInfoById(Guid cashRegisterId);
        ICafeSession TryGetCafeSessionByCashRegister(ICashRegisterInfo cashRegister);
        IOrder GetOrderById(Guid orderId);
        IOrder TryGetOrderById(Guid orderId);
        IProduct GetProductById(Guid productId);
        IUser TryGetUserById(Guid userId);
        UserFullName GetUserFullName(IUser user);

        void AddOrUpdateCustomData(string key, string value);
        string TryGetCustomData(string key);
        bool TryRemoveCustomData(string key);

        IPrinterRef GetReportPrinter();
        Document GetReportMarkupById(string markupId, ICashRegisterInfo cashRegister);
        void Print(IPrinterRef printer, Document document, bool synchronously);

        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback);
        IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IViewManager, IOrder, ICashRegisterInfo)> callback);
        (Guid, IDisposable) AddButtonToPaymentScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IOrder, IOperationService, IViewManager, (Guid, string, bool, string))> callback, string iconGeometry = null);
        (Guid, IDisposable) AddButtonToDeliveryOrderEditScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IDeliveryOrder, IOperationService, IViewManager, (Guid, string, bool, string))> callback, string iconGeometry = null);
        void UpdatePaymentScreenButtonState(Guid buttonId, string caption, bool? isChecked);
        void UpdateDeliveryOrderEditScreenButtonState(Guid buttonId, string caption, bool? isChecked);
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { ModuleId = moduleId; }
        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        string Name { get; }
        string Number { get; }
        decimal Price { get; }
        bool CanSetOpenPrice { get; }
        IMeasuringUnit MeasuringUnit { get; }
        ITaxCategory TaxCategory { get; }
    }

    public interface IMeasuringUnit { string Name { get; } }

    public interface ITaxCategory { Guid Id { get; } }
}

namespace Resto.Front.Api.Data.Common
{
    public interface ICafeSession { int Number { get; } }
}

namespace Resto.Front.Api.Data.Device
{
    public interface ICashRegisterInfo
    {
        IEnumerable<TaxCategoryToFiscalRegisterTaxItem> TaxCategoryToFiscalRegisterTaxItems { get; }
        IEnumerable<PaymentTypeToFiscalRegisterPaymentTypeId> PaymentTypeToFiscalRegisterPaymentTypeIds { get; }
    }

    public class TaxCategoryToFiscalRegisterTaxItem
    {
        public Guid? TaxCategoryId { get; set; }
        public string TaxId { get; set; }
    }

    public class PaymentTypeToFiscalRegisterPaymentTypeId
    {
        public IPaymentType PaymentType { get; set; }
        public string FiscalRegisterPaymentTypeId { get; set; }
    }

    public enum State { Starting, Running, Stopped, Error }

    public class DeviceInfo
    {
        public State State { get; set; }
        public string Comment { get; set; }
        public DeviceSettings Settings { get; set; }
    }
}

namespace Resto.Front.Api.Data.Device.Settings
{
    public class DeviceSettings
    {
        public Guid? DeviceId { get; set; }
        public string FactoryCode { get; set; }
        public string Description { get; set; }
        public string FriendlyName { get; set; }
        public List<DeviceSetting> Settings { get; set; }
    }

    public class CashRegisterSettings : DeviceSettings
    {
        public List<FiscalRegisterPaymentType> FiscalRegisterPaymentTypes { get; set; }
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems { get; set; }
    }

    public abstract class DeviceSetting
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public class DeviceStringSetting : DeviceSetting { public string Value { get; set; } }

    public class DeviceBooleanSetting : DeviceSetting { public bool Value { get; set; } }

    public enum DeviceNumberSettingKind { Integer }

    public class DeviceNumberSetting : DeviceSetting
    {
        public decimal? Value { get; set; }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public DeviceNumberSettingKind SettingKind { get; set; }
    }

    public class FiscalRegisterPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class FiscalRegisterTaxItem
    {
        public FiscalRegisterTaxItem(string taxId, bool isDefault, bool isEnabled, decimal taxPercent, string taxName)
        {
            TaxId = taxId;
            TaxPercent = taxPercent;
            TaxName = taxName;
        }

        public string TaxId { get; }
        public decimal TaxPercent { get; }
        public string TaxName { get; }
    }
}

namespace Resto.Front.Api.Data.Device.Results
{
    public class CashRegisterResult
    {
        public CashRegisterResult(decimal? cashSum, decimal? totalIncomeSum, int? sessionNumber)
        {
            CashSum = cashSum;
            TotalIncomeSum = totalIncomeSum;
            SessionNumber = sessionNumber;
        }

        public decimal? CashSum { get; }
        public decimal? TotalIncomeSum { get; }
        public int? SessionNumber { get; }
        public int? DocumentNumber { get; set; }
    }

    public class CashRegisterStatus
    {
        public string ErrorCode { get; set; }
        public string SessionStatus { get; set; }
        public string StatusBarInfo { get; set; }
    }

    public class CashRegisterDriverParameters
    {
        public bool CanPrintText { get; set; }
        public bool CanPrintBarcode { get; set; }
        public bool CanPrintLogo { get; set; }
        public bool CanPrintQRCode { get; set; }
        public bool CanUseFontSizes { get; set; }
        public int Font0Width { get; set; }
        public int Font1Width { get; set; }
        public int Font2Width { get; set; }
        public bool IsCancellationSupported { get; set; }
        public bool ZeroCashOnClose { get; set; }
        public bool IsBillTaskSupported { get; set; }
    }

    public class QueryInfoResult { }

    public class BeforeDoChequeActionResult { }

    public class PostResult { }
}

namespace Resto.Front.Api.Data.Device.Tasks
{
    public class ChequeTask
    {
        public Guid? Id { get; set; }
        public Guid OrderId { get; set; }
        public Guid CashierId { get; set; }
        public bool IsRefund { get; set; }
        public decimal ResultSum { get; set; }
        public decimal CashPayment { get; set; }
        public List<ChequePayment> CashPayments { get; set; } = new List<ChequePayment>();
        public List<ChequePayment> CardPayments { get; set; } = new List<ChequePayment>();
        public List<ChequeSale> Sales { get; set; } = new List<ChequeSale>();
        public CustomerDetailsInfo CustomerDetailsInfo { get; set; }
    }

    public class ChequePayment
    {
        public decimal Sum { get; set; }
        public string PaymentRegisterId { get; set; }
    }

    public class ChequeSale
    {
        public Guid ProductId { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Price { get; set; }
        public decimal? Sum { get; set; }
        public decimal? Discount { get; set; }
        public decimal? DiscountSum { get; set; }
        public decimal? Increase { get; set; }
    }

    public class CustomerDetailsInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class CashRegisterChequeExtensions
    {
        public Guid? PastOrderId { get; set; }
    }

    public class PayInTask { public decimal Sum { get; set; } }

    public class PayOutTask { public decimal Sum { get; set; } }

    public class XReportTask { }

    public class ZReportTask { }

    public class OpenSessionTask { }

    public class BillTask { }

    public class GetCashRegisterStatusTask { }

    public class Ffd11CorrectionTask { }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        decimal ResultSum { get; }
        IEnumerable<int?> FiscalChequeNumbers { get; }
        IEnumerable<IOrderRootItem> Items { get; }
        IEnumerable<IDiscountItem> AppliedDiscounts { get; }
        IEnumerable<IPaymentItem> Payments { get; }
        IEnumerable<IPaymentItem> Donations { get; }
    }

    public interface IDeliveryOrder : IOrder { }

    public interface IOrderRootItem { bool Deleted { get; } }

    public interface IOrderProductItem : IOrderRootItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        IEnumerable<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
        decimal Amount { get; }
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        IEnumerable<IOrderModifierItem> Modifiers { get; }
    }

    public interface IOrderServiceItem : IOrderRootItem
    {
        Guid Id { get; }
        IProduct Service { get; }
        decimal Cost { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderModifierItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        bool Deleted { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
    }

    public interface IDiscountItem
    {
        IDiscount Discount { get; }
        bool IsRounding { get; }
        IReadOnlyDictionary<Guid, decimal> DiscountSumByOrderItemId { get; }
    }

    public interface IDiscount { IDiscountType DiscountType { get; } }

    public interface IDiscountType { string Name { get; } }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale { }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind { Cash, Card, Credit }

    public interface IPaymentType
    {
        Guid Id { get; }
        PaymentTypeKind Kind { get; }
    }

    public interface IPaymentItem
    {
        decimal Sum { get; }
        IPaymentType Type { get; }
        object AdditionalData { get; }
    }

    public class CreditPaymentItemAdditionalData
    {
        public Guid CounteragentUserId { get; set; }
    }
}

namespace Resto.Front.Api.Data.Print
{
    public interface IPrinterRef { }

    public class Document
    {
        public string Markup { get; set; }
    }
}

namespace Resto.Front.Api.Data.Screens
{
    public interface IScreen { }

    public interface IOrderPayScreen : IScreen { IOrder Order { get; } }

    public interface IDeliveryOrderEditScreen : IScreen { IDeliveryOrder Order { get; } }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        string Name { get; }
        string TaxpayerId { get; }
    }

    public class UserFullName
    {
        public string FirstName { get; set; }
    }
}

namespace Resto.Front.Api.Data.View
{
    public enum InputDialogTypes { Number }

    public interface IInputDialogResult { }

    public class NumberInputDialogResult : IInputDialogResult
    {
        public int Number { get; set; }
    }
}

namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext { }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        IInputDialogResult ShowInputDialog(string title, InputDialogTypes type);
    }
}

namespace Resto.Front.Api.Devices
{
    public interface IReceiptPrinter { }

    public interface ICashRegisterFactory
    {
        string FactoryCode { get; }
        string Description { get; }
        DeviceSettings DefaultDeviceSettings { get; }
        ICashRegister Create(Guid deviceId, CashRegisterSettings settings);
    }

    public interface ICashRegister
    {
        Guid DeviceId { get; }
        string DeviceName { get; }
        void Setup(DeviceSettings settings);
        void Start();
        void Stop();
        void RemoveDevice();
        DeviceInfo GetDeviceInfo();
        CashRegisterDriverParameters GetCashRegisterDriverParameters();
        CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task);
        QueryInfoResult GetQueryInfo();
        bool IsDrawerOpened();
        void OpenDrawer(IUser cashier, IViewManager viewManager);
        CashRegisterResult GetCashRegisterData();
        CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context, IOperationService operationService);
        CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager);
        CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager);
    }

    public interface IChequeTaskProcessor
    {
        BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device,
            CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager);
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }

        public DeviceException(string message, object details) : base($"{message}: {details}") { }

        public DeviceException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }

        public int? ErrorCode { get; }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message, bool canRetry) : base(message) { }
    }

    public class PaymentTypeConfigurationException : Exception
    {
        public PaymentTypeConfigurationException(Guid paymentTypeId, string message) : base(message) { }
    }
}
