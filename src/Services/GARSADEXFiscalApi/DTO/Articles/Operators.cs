/*
 * Gathers the string constants that form the operator part of article search filters, so the exact
 * symbols are kept in one place.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles
{
    /// <summary>
    /// Filter comparison tokens sent verbatim in article search queries.
    /// </summary>
    internal static class Operators
    {
        public const string Equals = "==";
        public const string NotEquals = "!=";   
        public const string GreaterThan = ">";
        public const string LessThan = "<";
        public const string GreaterOrEqual = ">=";
        public const string LessOrEqual = "<=";
        /// <summary>
        /// Unlike the symbolic operators above, the two null checks are spelled as upper-case words
        /// joined by an underscore.
        /// </summary>
        public const string IsNull = "IS_NULL";
        public const string IsNotNull = "IS_NOT_NULL";
    }
}
