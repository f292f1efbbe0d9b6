/*
 * Implements the device lifecycle and capability queries. Setup and Start publish a VGSettings
 * built from the current settings to OnSettingsChanged. Start then asks the status manager whether
 * the device is configured and sets FRState from the answer. The other members report fixed
 * capabilities and a fixed status.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory;
using Resto.Front.Api.MivoFen.Services.Print;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;

namespace Resto.Front.Api.MivoFen.VGFiscalRegister
{
	internal partial class VGEfiscalRegister
	{
		public void RemoveDevice()
		{
			PluginLog.StartMethod(PluginContext.Log);
		}

		public void Setup(DeviceSettings settings)
		{
			PluginLog.StartMethod(PluginContext.Log);
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}
			// The cast throws InvalidCastException for any other DeviceSettings type. Start,
			// GetDeviceInfo and SessionNumber later read the stored settings.
			_cashRegisterSettings = (CashRegisterSettings)settings;
			OnSettingsChanged?.Invoke(new VGSettings(_cashRegisterSettings));
			PluginLog.FinishMethod(PluginContext.Log);
		}

		public void Start()
		{
			PluginLog.StartMethod(PluginContext.Log);
			FRState = State.Starting;
			bool success = false;
			// Settings are republished on each start, so the status manager factory (subscribed in
			// the constructor) holds current settings before GetStatusManager is called.
			OnSettingsChanged?.Invoke(new VGSettings(_cashRegisterSettings));
			try
			{
				// A null status and an unconfigured device both become exceptions, so a single
				// catch handles every failed start.
				var status = _statusManagerFactory.GetStatusManager().GetStatus()
					?? throw new DeviceException(Errors.DeviceStateUndefined);
				if (!status.IsConfigured)
				   throw new DeviceException(Errors.DeviceNotConfigured);
				success = true;
			}
			catch (Exception ex)
			{
				// A failed status check is logged, not rethrown, so it does not escape Start.
				PluginLog.DebugError(PluginContext.Log, ex.Message, ex);
				FRState = State.Error;
			}
			finally
			{
				// The finally block runs after the catch, so a failed start ends as Stopped rather
				// than Error. Running is set only when the device reports it is configured.
				FRState = success ? State.Running : State.Stopped;
			}
			PluginLog.FinishMethod(PluginContext.Log);
		}

		public void Stop()
		{
			PluginLog.StartMethod(PluginContext.Log);
			FRState = State.Stopped;
			PluginLog.FinishMethod(PluginContext.Log);
		}

		public DeviceInfo GetDeviceInfo()
		{
			PluginLog.StartMethod(PluginContext.Log);
			// The comment is just the name of the current state.
			return new DeviceInfo
			{
				State = this.FRState,
				Comment = this.FRState.ToString(),
				Settings = _cashRegisterSettings,
			};
		}

		public CashRegisterDriverParameters GetCashRegisterDriverParameters()
		{
			return new CashRegisterDriverParameters
			{
				CanPrintText = true,
				CanPrintBarcode = true,
				CanPrintLogo = true,
				CanPrintQRCode = true,
				CanUseFontSizes = true,
				Font0Width = 44,
				Font1Width = 42,
				Font2Width = 22,
				IsCancellationSupported = true,
				ZeroCashOnClose = true,
				IsBillTaskSupported = false
			};
		}

		public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
		{
			PluginLog.StartMethod(PluginContext.Log);
			// Always reports no error code and no session status, with the fixed state string as
			// the status bar text.
			return new CashRegisterStatus
			{
				ErrorCode = null,
				SessionStatus = null,
				StatusBarInfo = DefaultStateString,
			};
		}

		public bool IsDrawerOpened()
		{
			// Always reports the drawer as closed.
			return false;
		}

		public void OpenDrawer(IUser cashier, IViewManager viewManager)
		{
		}
	}
}
