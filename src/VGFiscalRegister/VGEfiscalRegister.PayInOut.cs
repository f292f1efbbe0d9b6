/*
 * Registers cash deposits and withdrawals with the eFiscal API and mirrors them into the local
 * session cash. Both go through DoPayInOut, which resolves the cashier to an API operator, runs
 * the given API call and turns a registration error into a DeviceException. The cash delta is
 * written only after the call succeeds.
 */
using System;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.MivoFen.Resources;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Deposit;

namespace Resto.Front.Api.MivoFen.VGFiscalRegister
{
	internal partial class VGEfiscalRegister
	{
		public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
		{
			PluginLog.StartMethod(PluginContext.Log);
			var payInResult = DoPayInOut(task.Sum, cashier, _efiscalApi.Deposit);
			// A deposit result also goes through the status checker before the cash total is
			// raised. The income delta is 0, so only the cash figure changes.
			_payInOutStatusCheck.CheckDepositStatus(payInResult);
			UpdateDBRegisterData(task.Sum, 0);
			PluginLog.FinishMethod(PluginContext.Log);
			return GetCashRegisterData();
		}

		public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
		{
			PluginLog.StartMethod(PluginContext.Log);
			DoPayInOut(task.Sum, cashier, _efiscalApi.Withdraw);
			// The sum is negated, so a pay-out of 50 lowers the session cash by 50.
			UpdateDBRegisterData(-task.Sum, 0);
			PluginLog.FinishMethod(PluginContext.Log);
			return GetCashRegisterData();
		}

		private PayInOutResult DoPayInOut(decimal sum, IUser cashier, Func<PayInOutRequest, PayInOutResult> action)
		{
			PluginLog.StartMethod(PluginContext.Log);
			try
			{
				// The cashier is mapped to an API operator before the call, so a lookup failure
				// there also goes to the catch below.
				var operation = new PayInOutRequest() 
				{
					Amount = sum, 
					UserUuid = _efiscalApi.GetOperator(cashier).uuid,
				};
				PluginLog.DebugInfo(PluginContext.Log, "Operation request", operation);
				var result = action(operation); 
				PluginLog.DebugInfo(PluginContext.Log, result.DepositType + " result", result);
				// A result carrying a registration error counts as a failure even though the call
				// returned.
				if(result.RegistrationError != null)
				{
                    throw new DeviceException("Operation failed", result.RegistrationError);
				}
				PluginLog.FinishMethod(PluginContext.Log);
				return result;
			}
			catch (Exception ex)
			{
				PluginLog.DebugError(PluginContext.Log, "DoPayInOut method failed", ex);
                // Rethrows the original exception with its stack trace after logging.
                throw;
			}
        }
    }
}
