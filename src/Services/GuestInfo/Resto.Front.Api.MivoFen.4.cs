using System;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.MivoFen.UI.GuestInfoWindow;

namespace Resto.Front.Api.MivoFen.Services.GuestInfo
{
    /// <summary>
    /// Opens the buyer-details window for one order.
    /// </summary>
    internal interface IGuestInfoWindowManager
    {
        void ShowWindow(Guid orderId);
    }

    internal interface IGuestInfoManager
    {
        void AddOrUpdateGuestInfo(Guid orderId, GuestData data);
        /// <summary>
        /// The task argument is optional and may be null.
        /// </summary>
        GuestData GetGuestInfo(Guid orderId, ChequeTask task = null);
        bool GuestInfoExists(Guid orderId);
        void RemoveGuestInfo(Guid orderId);
    }
}
