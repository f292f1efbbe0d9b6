using System;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.MivoFen.DAL.Models;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;

namespace Resto.Front.Api.MivoFen.Services.CashRegisterData
{
    #region Public Interfaces
    /// <summary>
    /// Keeps per-session cash totals in the local database. It is disposable, so callers should
    /// dispose each manager they obtain.
    /// </summary>
    internal interface ICashRegisterDataManager : IDisposable
    {
        CacheRegisterState LastSession { get; }

        CacheRegisterState GetState(int sessionNumber);
        /// <summary>
        /// Deltas are added to the session's stored Cache and TotalIncome. A negative delta lowers
        /// them, for example on a withdrawal or refund.
        /// </summary>
        CacheRegisterState Update(int sessionNumber, decimal deltaCash, decimal deltaTotalIncome);
    }

    internal interface ICashRegisterDataManagerFactory
    {
        /// <summary>
        /// Returns a new manager to be disposed by the caller.
        /// </summary>
        ICashRegisterDataManager GetDataManager();
    }
    #endregion
}

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    /// <summary>
    /// Buyer identification kinds sent as plain strings, so the values must match the fiscal
    /// service's spelling exactly.
    /// </summary>
    internal static class ByerIdTypes
    {
        public const string Tin = "Tin";
        public const string Id = "Id";
        public const string Pass = "Pass";
        public const string VAT = "VAT";
        public const string Tax = "Tax";
        public const string Soc = "Soc";
    }

    /// <summary>
    /// Receipt kinds sent to the fiscal service. The string values are part of the wire format.
    /// </summary>
    internal static class InvoiceKinds
    {
        public const string Cash = "Cash";
        public const string NonCash = "NonCash";
    }

    internal interface IChequeRequestFactory
    {
        ChequeRequest GetChequeRequest(ChequeTask task);
        FullRefundRequest GetFullRefundRequest();
        /// <summary>
        /// Builds a correction request from the refund task and the data of the earlier receipt.
        /// </summary>
        ChequeRequest GetCommonCorrectionRequest(ChequeTask refundTask, ChequeContainer externalData);
    }
}
