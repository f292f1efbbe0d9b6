/*
 * Contract that shows the guest information window for an order.
 */
using System;

namespace Resto.Front.Api.MivoFen.Services.GuestInfo
{
    internal interface IGuestInfoWindowManager
    {
        void ShowWindow(Guid orderId);
    }
}
