/*
 * Registers a cash-register type named "VELVADOR eFiscal". Its default settings, payment types and
 * tax items are built in the constructor. Create builds a VGEfiscalRegister for a device, keeps it
 * and its id, and relays the register's OnSettingsChanged events to the factory's own subscribers.
 * VGSettings pairs static default setting definitions with instance properties that look up the
 * setting of the same name in a given CashRegisterSettings. The default settings list is gathered
 * by reflection over VGSettings' public static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Devices;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;

namespace Resto.Front.Api.MivoFen.VGFiscalRegister.Factory
{
    internal class FRFactory : IVGFRFactory
    {
        /// <summary>
        /// The same name serves as FactoryCode, Description and FriendlyName.
        /// </summary>
        private const string CashRegisterName = "VELVADOR eFiscal";
        private readonly IServiceProvider serviceProvider;
        private VGEfiscalRegister _VGEfiscalRegisterInstance;
        private Guid _deviceId;
        
        /// <summary>
        /// Throws until Create has been called; after that it returns the most recently created
        /// register.
        /// </summary>
        public VGEfiscalRegister VGEfiscalRegister
        {
            get
            {
                if (_VGEfiscalRegisterInstance == null)
                {
                    throw new ArgumentNullException(nameof(_VGEfiscalRegisterInstance), Resources.Errors.FRInstanceIsNull);
                }
                    
                return _VGEfiscalRegisterInstance;
            }
        }
        
        public Guid DeviceId => _deviceId; 
        
        public string FactoryCode => CashRegisterName;
        public string Description => CashRegisterName;
        public DeviceSettings DefaultDeviceSettings { get; }

        public event Action<VGSettings> OnSettingsChanged;

        /// <summary>
        /// Each enumeration builds new objects from GarsaDexPaymentTypes.Types, copying only Id and
        /// Name.
        /// </summary>
        public IEnumerable<FiscalRegisterPaymentType> PaymentTypes =>
            GarsaDexPaymentTypes.Types.Select(t => new FiscalRegisterPaymentType
            {
                Id = t.Id,
                Name = t.Name
            });

        public IEnumerable<FiscalRegisterTaxItem> TaxItems => new[]
        {
            new FiscalRegisterTaxItem("NO", false, true, 0m, "VAT_NO"),
            new FiscalRegisterTaxItem("0", false, true, 0m, "VAT_0"),
            new FiscalRegisterTaxItem("7", false, true, 7.0m, "VAT_7"),
            new FiscalRegisterTaxItem("15", false, true, 15.0m, "VAT_15"),
            new FiscalRegisterTaxItem("21", false, true, 21.0m, "VAT_21")
        };

        public FRFactory(IServiceProvider serviceProvider)
        {
            // InitDefaultSettings runs before serviceProvider is assigned. This order is harmless
            // because the members it reads (FactoryCode, Description, PaymentTypes, TaxItems) do
            // not use serviceProvider.
            DefaultDeviceSettings = InitDefaultSettings();
            this.serviceProvider = serviceProvider;
        }

        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }
            // Each call replaces the stored register and device id. A register created earlier
            // keeps its subscription to FRSettingsChanged, so its changes still reach
            // OnSettingsChanged.
            _VGEfiscalRegisterInstance = new VGEfiscalRegister(deviceId, settings, this.serviceProvider);
            _deviceId = deviceId;
            _VGEfiscalRegisterInstance.OnSettingsChanged += FRSettingsChanged;

            
            return _VGEfiscalRegisterInstance;
        }
        
        /// <summary>
        /// With no subscribers, the null-conditional call does nothing.
        /// </summary>
        private void FRSettingsChanged(VGSettings newSettings)
        {
            OnSettingsChanged?.Invoke(newSettings);
        }

        private CashRegisterSettings InitDefaultSettings()
        {
            // The Settings list holds the value of every public static field of VGSettings, cast
            // to DeviceSetting. Those are the six Default* definitions; the private constants are
            // excluded. Adding a public static field of any other type would make the cast throw
            // here.
            var result = new CashRegisterSettings
            {
                FactoryCode = FactoryCode,
                Description = Description,
                FriendlyName = FactoryCode,
                Settings = typeof(VGSettings)
                    .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                    .Select(info => (DeviceSetting)info.GetValue(null)).ToList(),
                FiscalRegisterPaymentTypes = PaymentTypes.ToList(),
                FiscalRegisterTaxItems = TaxItems.ToList()
            };
            return result;
        }
    }
    
    /// <summary>
    /// Wraps one CashRegisterSettings and exposes its entries by name. The static Default* fields
    /// define those entries.
    /// </summary>
    internal sealed class VGSettings
    {
        private readonly CashRegisterSettings _deviceSettings;

        /// <summary>
        /// Each definition's Name must equal the string its instance accessor passes to GetSetting,
        /// or the lookup returns null.
        /// </summary>
        public static readonly DeviceStringSetting DefaultBaseUrl = new DeviceStringSetting
        {
            Label = "Base Url",
            Name = "BaseUrl",
            Value = "http://127.0.0.1:4566",
        };   
         
        /// <summary>
        /// Each read searches the settings list again, so it reflects the list's current contents.
        /// </summary>
        public DeviceStringSetting BaseUrl => GetSetting<DeviceStringSetting>("BaseUrl");
        
        public static DeviceStringSetting DefaultAPIKey = new DeviceStringSetting
        {
            Label = "API key",
            Name = "APIKey",
        };
        
        public DeviceStringSetting APIKey => GetSetting<DeviceStringSetting>("APIKey");
        
        public static DeviceBooleanSetting DefaultUseCustomGuestInfoWindow = new DeviceBooleanSetting()
        {
            Label = "Use custom guest info window",
            Name = "UseCustomGuestInfoWindow",
            Value = false,
        };
        
        public DeviceBooleanSetting UseCustomGuestInfoWindow => GetSetting<DeviceBooleanSetting>("UseCustomGuestInfoWindow");
        
        public static DeviceBooleanSetting DefaultAutorunVGApp = new DeviceBooleanSetting()
        {
            Label = "Autorun VELVADOR app",
            Name = "AutorunVGApp",
            Value = false,
        };
        
        public DeviceBooleanSetting AutorunVGApp => GetSetting<DeviceBooleanSetting>("AutorunVGApp");
        
        public static DeviceStringSetting DefaultVGStartPath = new DeviceStringSetting
        {
            Label = "VGStart Path",
            Name = "VGStartPath",
            Value = "\"C:\\Program Files\\VELVADOR Start\\bin\\vg-start.bat\"",
        };   
         
        public DeviceStringSetting VGStartPath => GetSetting<DeviceStringSetting>("VGStartPath");

        /// <summary>
        /// The start timeout is an integer setting that defaults to 30 and is limited to 1 through
        /// 60.
        /// </summary>
        private const int VgStartTimeoutSDefaultValue = 30;
        private const int VgStartTimeoutSMinValue = 1;
        private const int VgStartTimeoutSMaxValue = 60;
        public static DeviceNumberSetting DefaultVGStartTimeoutS = new DeviceNumberSetting
        {
            Label = "VELVADOR app start timeout",
            Name = "VGStartTimeoutS",
            Value = VgStartTimeoutSDefaultValue,
            SettingKind = DeviceNumberSettingKind.Integer,
            MinValue = VgStartTimeoutSMinValue,
            MaxValue = VgStartTimeoutSMaxValue
        };
        
        public DeviceNumberSetting VGStartTimeoutS => GetSetting<DeviceNumberSetting>("VGStartTimeoutS");

        public VGSettings(CashRegisterSettings settings)
        {
            _deviceSettings = settings;
        }

        /// <summary>
        /// Returns the first entry with that name, or null if none matches. An entry with that name
        /// but another setting type makes the cast throw InvalidCastException.
        /// </summary>
        private T GetSetting<T>(string name) where T : DeviceSetting  
            => (T)_deviceSettings.Settings.FirstOrDefault(setting => setting.Name == name);
    }
}
