/*
 * Deserializes JSON into the requested class; on any failure it logs the message through
 * PluginContext.Log and rethrows the same exception with its stack trace unchanged.
 */
using Newtonsoft.Json;
using System;

namespace Resto.Front.Api.MivoFen.Extensions
{
    internal static class StringExtensions
    {
        internal static TResponse TryDeserialize<TResponse>(this string jsonString) where TResponse : class
        {
            try
            {
                return JsonConvert.DeserializeObject<TResponse>(jsonString);
            }
            catch (Exception ex)
            {
                PluginLog.DebugError(PluginContext.Log, "TryDeserialize :: " + ex.Message, ex);
                throw;
            }
        }
    }
}
