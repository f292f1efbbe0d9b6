/*
 * Pairs an ID-type code (Value) with its display text (Display) for the dialog's ID-type list.
 */
namespace Resto.Front.Api.MivoFen.UI.GuestInfoWindow
{
    internal class IdTypeItem
    {
        public IdTypeItem(string value, string display)
        {
            Value = value;
            Display = display;
        }

        public string Value { get; }
        public string Display { get; }
    }
}
