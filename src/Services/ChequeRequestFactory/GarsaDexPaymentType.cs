/*
 * Holds the fixed table of fiscal payment types. Each type has an id, a name and the invoice kind,
 * cash or non-cash, that it belongs to. VgName is the name to send for the type and falls back to
 * Name when it is not set.
 */
using System.Collections.Generic;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory
{
    internal static class GarsaDexPaymentTypes
    {
        /// <summary>
        /// Each read of Types creates a new array and new objects, so a change made to one result
        /// does not show up in later reads.
        /// </summary>
        public static IEnumerable<GarsaDexPaymentType> Types => new[]
        {
            new GarsaDexPaymentType
            {
                Id = "0", Name = "BankNote", InvoiceKind = InvoiceKinds.Cash
            },
            new GarsaDexPaymentType
            {
                Id = "1", Name = "Card", InvoiceKind = InvoiceKinds.Cash
            },
            new GarsaDexPaymentType
            {
                Id = "2", Name = "BusinessCard", InvoiceKind = InvoiceKinds.NonCash
            },
            new GarsaDexPaymentType
            {
                Id = "3.1", Name = "AdvanceCash", InvoiceKind = InvoiceKinds.Cash, VgName = "Advance"
            },
            new GarsaDexPaymentType
            {
                Id = "3.2", Name = "AdvanceNonCash", InvoiceKind = InvoiceKinds.NonCash, VgName = "Advance"
            },
            new GarsaDexPaymentType
            {
                Id = "4", Name = "Factoring", InvoiceKind = InvoiceKinds.NonCash
            },
            new GarsaDexPaymentType
            {
                Id = "5", Name = "SVoucher", InvoiceKind = InvoiceKinds.NonCash
            },
            new GarsaDexPaymentType
            {
                Id = "6", Name = "Account", InvoiceKind = InvoiceKinds.NonCash
            },
            new GarsaDexPaymentType
            {
                Id = "7", Name = "Order", InvoiceKind = InvoiceKinds.Cash
            },
            new GarsaDexPaymentType
            {
                Id = "8", Name = "OtherCash", InvoiceKind = InvoiceKinds.Cash
            },
            new GarsaDexPaymentType
            {
                Id = "9", Name = "Company", InvoiceKind = InvoiceKinds.NonCash
            },
            new GarsaDexPaymentType
            {
                Id = "10", Name = "Other", InvoiceKind = InvoiceKinds.NonCash
            }
        };
    }

    public class GarsaDexPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string InvoiceKind { get; set; }
        
        /// <summary>
        /// Stays null unless it is set explicitly.
        /// </summary>
        private string vgName;

        /// <summary>
        /// Falls back to Name when no name was set, so the "Card" entry reports "Card" while
        /// "AdvanceCash" reports "Advance".
        /// </summary>
        public string VgName
        {
            get => vgName ?? Name;
            set => vgName = value;
        }
    }
}
