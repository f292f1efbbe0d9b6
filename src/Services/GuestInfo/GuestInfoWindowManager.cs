/*
 * Opens the guest info window for an order, prefilled with the stored buyer data. Depending on how
 * the user closes it, it saves the entered data or removes the stored data.
 */
using System;
using Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Invoice;
using Resto.Front.Api.MivoFen.UI;
using Resto.Front.Api.MivoFen.UI.GuestInfoWindow;

namespace Resto.Front.Api.MivoFen.Services.GuestInfo
{
    class GuestInfoWindowManager : IGuestInfoWindowManager
    {
        private readonly IGuestInfoManager _guestInfoManager;

        public GuestInfoWindowManager(IGuestInfoManager guestInfoManager)
        {
            _guestInfoManager = guestInfoManager;
        }
        
        public void ShowWindow(Guid orderId)
        {
            // Called without a task, so with the custom window setting off no buyer is shown.
            var existing = _guestInfoManager.GetGuestInfo(orderId);

            // Builds the window with the current data. After it closes, reads the accept result
            // and the entered data from its view model.
            var (result, newData) = WindowStarter.StartWindow(() => new GuestInfoWindow(existing), w => (w.ViewModel.AcceptResult, w.ViewModel.ToGuestData()));

            // Any result other than Save or Clear leaves the stored data as it was.
            switch (result)
            {
                case DialogAction.Save:
                    _guestInfoManager.AddOrUpdateGuestInfo(orderId, newData);
                    break;
                case DialogAction.Clear:
                    _guestInfoManager.RemoveGuestInfo(orderId);
                    break;
            }
        }
    }
}
