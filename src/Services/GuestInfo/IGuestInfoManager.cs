/*
 * Declares storage of GuestData keyed by order id: add or update, lookup, existence check and
 * removal, where lookup may also take a ChequeTask.
 */
using System;
using Resto.Front.Api.Data.Device.Tasks;

namespace Resto.Front.Api.MivoFen.Services.GuestInfo
{
    internal interface IGuestInfoManager
    {
        void AddOrUpdateGuestInfo(Guid orderId, GuestData data);
        GuestData GetGuestInfo(Guid orderId, ChequeTask task = null);
        bool GuestInfoExists(Guid orderId);
        void RemoveGuestInfo(Guid orderId);
    }
}
