/*
 * Reads a percentage out of a discount name with a regex and parses it independently of the
 * current culture.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory
{
    /// <summary>
    /// Извлекает процент из названия скидки iiko вида "Скидка 10,00%".
    /// </summary>
    internal static class DiscountPercentParser
    {
        /// <summary>
        /// Captures the first number that is followed, with optional spaces, by a percent sign;
        /// either a point or a comma may be the decimal separator.
        /// </summary>
        private static readonly Regex PercentRegex =
            new Regex(@"(\d+(?:[.,]\d+)?)\s*%", RegexOptions.Compiled);

        internal static bool TryParse(string discountName, out decimal percent)
        {
            percent = 0m;
            if (string.IsNullOrWhiteSpace(discountName)) return false;

            var match = PercentRegex.Match(discountName);
            // The comma is replaced by a point so invariant parsing works, and "Discount 10,00%"
            // gives 10.00. A name without a percent sign returns false with percent 0.
            return match.Success
                   && decimal.TryParse(match.Groups[1].Value.Replace(',', '.'),
                       NumberStyles.AllowDecimalPoint,
                       CultureInfo.InvariantCulture,
                       out percent);
        }
    }
}
