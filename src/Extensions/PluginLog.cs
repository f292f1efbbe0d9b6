/*
 * Extension methods on ILog that prefix every message with the calling file name, line and member,
 * filled in by caller-info attributes, and append any data object as indented JSON. Each public
 * method builds that prefix with BaseMessage and passes it and the content text to LogMessage,
 * together with the log's Info, Warn or Error method. The start and finish markers go out at Info
 * level.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Resto.Front.Api.MivoFen.Extensions
{
    internal static class PluginLog
    {
        /// <summary>
        /// Reference loops are skipped instead of throwing, and enums are written by name rather
        /// than number.
        /// </summary>
        private static readonly Newtonsoft.Json.JsonSerializerSettings _jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented,
            Converters = new List<JsonConverter>(1) { new Newtonsoft.Json.Converters.StringEnumConverter() }
        };

        /// <summary>
        /// Call with no arguments so the compiler fills in the caller's member, line and file.
        /// </summary>
        public static void StartMethod(this ILog log, 
                                       [CallerMemberName] string functionName = "",
                                       [CallerLineNumber] long lineNumber = 0,
                                       [CallerFilePath] string filename = "")
        {
            log.DebugInfo("Start", null, functionName, lineNumber, filename);
        }

        public static void FinishMethod(this ILog log, 
                                        [CallerMemberName] string functionName = "",
                                        [CallerLineNumber] long lineNumber = 0,
                                        [CallerFilePath] string filename = "")
        {
            log.DebugInfo("Finish", null, functionName, lineNumber, filename);
        }

        public static void DebugInfo(this ILog log, 
                                     string text = "", 
                                     object data = null, 
                                     [CallerMemberName] string functionName = "",
                                     [CallerLineNumber] long lineNumber = 0,
                                     [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Info);
        }

        public static void DebugWarn(this ILog log, 
                                     string text = "", 
                                     object data = null, 
                                     [CallerMemberName] string functionName = "",
                                     [CallerLineNumber] long lineNumber = 0,
                                     [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Warn);
        }

        public static void DebugError(this ILog log, 
                                      string text, 
                                      Exception ex, 
                                      [CallerMemberName] string functionName = "",
                                      [CallerLineNumber] long lineNumber = 0, 
                                      [CallerFilePath] string filename = "")
        {
            // A null ex throws at ex.Message; a missing inner exception leaves an empty line in
            // the message.
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ": ERROR: " + ex.Message + Environment.NewLine + ex.InnerException?.Message + Environment.NewLine + " StackTrace: " + ex?.StackTrace, log.Error);
        }

        /// <summary>
        /// Passing an Exception as the second argument picks the overload above, because Exception
        /// is more specific than object.
        /// </summary>
        public static void DebugError(this ILog log, 
                                      string errorText = "", 
                                      object data = null, 
                                      [CallerMemberName] string functionName = "",
                                      [CallerLineNumber] long lineNumber = 0, 
                                      [CallerFilePath] string filename = "")
        {
            // The error text appears on both sides of ERROR:, e.g. "save: ERROR: save:" followed
            // by any JSON.
            LogMessage(BaseMessage(functionName, lineNumber, filename), errorText + ": ERROR: " + errorText + ":" + Serialize(data), log.Error);
        }

        private static string Serialize(object data)
        {
            // Null data adds nothing; otherwise the JSON starts on its own line after the colon.
            return data == null ? string.Empty : "\n" + JsonConvert.SerializeObject(data, _jsonSerializerSettings);
        }

        private static void LogMessage(string baseMessage, string content, Action<string> logMethod)
        {
            logMethod?.Invoke(baseMessage + " :: " + content);
        }

        private static string BaseMessage(string functionName, long lineNumber, string filename)
        {
            // Only the file name of the caller path is kept, not its folders.
            return string.Format("(File: {0}, line: {1}), Function :: {2}", Path.GetFileName(filename), lineNumber, functionName);
        }
    }
}
