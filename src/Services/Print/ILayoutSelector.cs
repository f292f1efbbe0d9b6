/*
 * Declares a selector whose one operation refreshes the printer settings.
 */
using Resto.Front.Api.MivoFen.Resources;

namespace Resto.Front.Api.MivoFen.Services.Print
{
    internal interface ILayoutSelector
    {
        void UpdatePrinterSettings();
    }
}
