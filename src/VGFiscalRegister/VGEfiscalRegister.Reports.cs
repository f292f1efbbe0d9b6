/*
 * Handles report and session tasks and writes deltas to the local register database. An X report
 * is printed on the report printer from the front's X_REPORT markup. Z reports and session opening
 * only return the current register data. UpdateDBRegisterData adds signed cash and income deltas
 * to the open session's record.
 */
using System;
using Newtonsoft.Json;
using Resto.Front.Api.MivoFen.Extensions;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.MivoFen.DAL.Models;
using Resto.Front.Api.MivoFen.Services.CashRegisterData;

namespace Resto.Front.Api.MivoFen.VGFiscalRegister
{
	internal partial class VGEfiscalRegister
	{
		private void PrintDocument(Document document)
		{
			var printerQueue = PluginContext.Operations.GetReportPrinter();
			PluginContext.Operations.Print(printerQueue, document, false);
		}

		public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
		{
			PluginLog.StartMethod(PluginContext.Log);
			ICashRegisterInfo registerInfo = PluginContext.Operations.GetCashRegisterInfoById(DeviceId);
			try
			{
				var markup = PluginContext.Operations.GetReportMarkupById("X_REPORT", registerInfo);
				PrintDocument(markup);
			}
			catch (Exception ex)
			{
				// If the markup or printing fails, the error is logged and rethrown, so no
				// register data is returned.
				PluginLog.DebugError(PluginContext.Log, "Cannot get X-report markup.", ex);
				throw;
			}
			return GetCashRegisterData();
		}

		public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
		{
			return GetCashRegisterData();
		}

		public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
		{
			return GetCashRegisterData();
		}

		private CacheRegisterState UpdateDBRegisterData(decimal deltaCash, decimal deltaTotal)
		{
			// With no open cafe session nothing is written and an empty state is returned, so
			// deltas from operations outside a session are dropped.
			if (SessionNumber == null)
			{
				return new CacheRegisterState();
			}
			
			using ICashRegisterDataManager dataManager = _cashRegisterDataManagerFactory.GetDataManager();
			// The data manager is disposed when this method returns.
			return dataManager.Update(SessionNumber.Value, deltaCash, deltaTotal);
		}
	}
}
