/*
 * Before a cheque is printed, this processor stores the order's PastOrderId in plugin custom data
 * under a key built from the cheque task id. It reports itself as non-primary. Every other hook is
 * empty, and the correction hook returns a default result without storing anything.
 * GetPastOrderIdKey is public and static, so code outside this class can build the same key and
 * read the value back after the cheque task.
 */
using System;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.MivoFen.Services
{
    internal class GARSADEXChequeTaskProcessor : IChequeTaskProcessor
    {
        public bool IsPrimary => false;

        private const string PastOrderIdKeyPrefix = "PastOrderId";

        /// <summary>
        /// The key is the prefix, an underscore and the Guid in its default hyphenated form, for
        /// example "PastOrderId_" followed by the 36-character id. The writer and any reader must
        /// both use this method for their keys to match.
        /// </summary>
        public static string GetPastOrderIdKey(Guid chequeTaskId) => $"{PastOrderIdKeyPrefix}_{chequeTaskId}";

        public BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device,
            CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager)
        {
            // The task id is read through .Value, so a task whose Id has no value throws here
            // before anything is stored. The stored value is always the string form of
            // PastOrderId, never the raw object.
            PluginContext.Operations.AddOrUpdateCustomData(
                GetPastOrderIdKey(chequeTask.Id.Value),
                chequeExtensions.PastOrderId.ToString()
            );
            
            // The returned result has no fields set.
            return new BeforeDoChequeActionResult();
        }

        public void AfterDoChequeAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IOperationService operationService,
            IViewManager viewManager)
        {
        }

        public void AfterDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, PostResult result, ICashRegisterInfo device,
            IOperationService operationService, IViewManager viewManager)
        {
        }

        public void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager)
        {
        }

        public void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager)
        {
        }

        /// <summary>
        /// Corrections get the same default result, and no PastOrderId is recorded for them.
        /// </summary>
        public BeforeDoChequeActionResult BeforeDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, ICashRegisterInfo device, IViewManager viewManager) => new BeforeDoChequeActionResult();

        public void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
        {
        }

        public void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier,
            IViewManager viewManager)
        {
        }

        public void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut,
            bool isCloseSession, IUser cashier, IViewManager viewManager)
        {
        }

        public void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
        {
        }

        public void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager)
        {
        }
    }
}
