/*
 * Holds a build date given as text on the assembly; each read of BuildDateTime parses it with the
 * exact format dd.MM.yyyy and throws on other text.
 */
using System;
using System.Globalization;

namespace Resto.Front.Api.MivoFen.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    internal sealed class BuildDateTimeAttribute : Attribute
    {
        private readonly string _date;

        public DateTime BuildDateTime => DateTime.ParseExact(_date, "dd.MM.yyyy", new CultureInfo("ru-Ru"));

        public BuildDateTimeAttribute(string buildDateTime)
        {
            _date = buildDateTime;
        }
    }
}
