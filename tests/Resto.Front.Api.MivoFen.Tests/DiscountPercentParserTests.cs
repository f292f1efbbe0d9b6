/*
 * Checks that the parser pulls the first percentage out of a discount name, and that it reports
 * failure with a result of 0.
 */
using Resto.Front.Api.MivoFen.Services.ChequeRequestFactory.ItemFactory;
using Xunit;

namespace Resto.Front.Api.MivoFen.Tests
{
    public class DiscountPercentParserTests
    {
        /// <summary>
        /// Both a comma and a dot work as the decimal separator, a space may come before the %
        /// sign, and only the first of several percentages is taken. Null and empty names fail.
        /// </summary>
        [Theory]
        [InlineData("Скидка 10,00%", true, 10)]
        [InlineData("Happy hour 5.5 %", true, 5.5)]
        [InlineData("Staff 20% and 5%", true, 20)]
        [InlineData("Loyalty", false, 0)]
        [InlineData("", false, 0)]
        [InlineData(null, false, 0)]
        public void ParsesTheFirstPercentOfADiscountName(string name, bool parsed, double percent)
        {
            Assert.Equal(parsed, DiscountPercentParser.TryParse(name, out var result));
            Assert.Equal((decimal)percent, result);
        }
    }
}
