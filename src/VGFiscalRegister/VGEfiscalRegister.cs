/*
 * Declares the fiscal register device: its constants, injected services and lifecycle state, plus
 * the session-aware totals that every operation returns. The constructor resolves all services,
 * wires settings changes to the status manager factory and adds two invoice-copy buttons. Dispose
 * releases those button subscriptions. The current cafe session is looked up fresh on every read,
 * and GetCashRegisterData uses it to choose between the open session's totals and a projected next
 * session.
 */
using System;
using System.Reactive.Disposables;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Devices;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.MivoFen.DAL.Models;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services;
using Resto.Front.Api.MivoFen.Services.CashRegisterData;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.StatusManager;
using Resto.Front.Api.MivoFen.Services.Print;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen.VGFiscalRegister
{
	internal partial class VGEfiscalRegister : ICashRegister, IDisposable
	{
		private const string DefaultStateString = "GarsaDexFiscal";
		/// <summary>
		/// Prefix of the custom-data key under which each order's sale request and response are
		/// stored.
		/// </summary>
		private const string ChequeExternalData = "ChequeExternalData";
		private const string DeviceFriendlyName = "VG eFiscal";

		private readonly Guid _deviceId;
		private CashRegisterSettings _cashRegisterSettings;
		/// <summary>
		/// Lifecycle state, set by Start and Stop and reported by GetDeviceInfo.
		/// </summary>
		private State FRState { get; set; }

		private readonly IVGEfiscalApi _efiscalApi;
		private readonly IChequeRequestFactory _chequeRequestFactory;
		private readonly ICashRegisterDataManagerFactory _cashRegisterDataManagerFactory;
		private readonly IStatusManagerFactory _statusManagerFactory;
		private readonly IPayInOutStatusCheck _payInOutStatusCheck;
		private readonly ILayoutSelector _layoutSelector;

		public Guid DeviceId => _deviceId;
		public string DeviceName => DeviceFriendlyName;

		public event Action<VGSettings> OnSettingsChanged;

		/// <summary>
		/// Not cached: each read asks the front for this register's session, and returns null when
		/// none is open. The settings must carry a DeviceId.
		/// </summary>
		private int? SessionNumber
		{
			get
			{
				ICashRegisterInfo registerInfo = PluginContext.Operations.GetCashRegisterInfoById(_cashRegisterSettings.DeviceId.Value);
				return PluginContext.Operations.TryGetCafeSessionByCashRegister(registerInfo)?.Number;
			}
		}

		public VGEfiscalRegister(Guid deviceId, CashRegisterSettings cashRegisterSettings, IServiceProvider serviceProvider )
		{
			_deviceId = deviceId;
			_cashRegisterSettings = cashRegisterSettings;
			// GetRequiredService throws when a service is not registered, so construction fails
			// instead of keeping a null dependency.
			_efiscalApi                 = serviceProvider.GetRequiredService<IVGEfiscalApi>();
			_chequeRequestFactory       = serviceProvider.GetRequiredService<IChequeRequestFactory>();
			_cashRegisterDataManagerFactory = serviceProvider.GetRequiredService<ICashRegisterDataManagerFactory>();
			_statusManagerFactory       = serviceProvider.GetRequiredService<IStatusManagerFactory>();
			_payInOutStatusCheck        = serviceProvider.GetRequiredService<IPayInOutStatusCheck>();
			_layoutSelector             = serviceProvider.GetRequiredService<ILayoutSelector>();
			
			// Lets Setup and Start reach the status manager factory through the event.
			OnSettingsChanged += _statusManagerFactory.OnSettingsChanged;

			// The two buttons bind different DoCopy overloads by tuple parameter type: one uses a
			// typed number, the other the order's cheque number.
			_subscriptions.Add(PluginContext.Operations.AddButtonToPluginsMenu(Language.BtnInvoiceCopyCaption, DoCopy));
			_subscriptions.Add(PluginContext.Operations.AddButtonToClosedOrderScreen(Language.BtnInvoiceCopyCaption, DoCopy));
		}

		private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

		public CashRegisterResult GetCashRegisterData()
		{
			PluginLog.StartMethod(PluginContext.Log);
			using (var dataManager = _cashRegisterDataManagerFactory.GetDataManager())
			{
				// SessionNumber is read again below, and each read is a separate lookup.
				bool newSession = SessionNumber == null;
				
				var state = newSession ? 
					dataManager.LastSession:
					dataManager.GetState(SessionNumber!.Value);
				
				// With no open session, the last stored session is presented as the next one (last
				// session 41 gives 42), its cash carried over and income reported as 0.
				var sessionNumber = newSession ? state.Session + 1 : SessionNumber;
				PluginLog.FinishMethod(PluginContext.Log);
				return new CashRegisterResult(state?.Cache, newSession ? 0 : state?.TotalIncome, sessionNumber);
			}
		}

		private CashRegisterResult GetCashRegisterData(int? chequeNumber)
		{
			var result = GetCashRegisterData();
			// Adds the fiscal document number on top of the totals; DoCheque passes the invoice
			// ordinal number here.
			result.DocumentNumber = chequeNumber;
			return result;
		}

		public QueryInfoResult GetQueryInfo()
		{
			return new QueryInfoResult();
		}

		public void Dispose()
		{
			_subscriptions.Dispose();
		}
	}
}
