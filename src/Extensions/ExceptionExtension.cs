/*
 * Makes a background task's failure surface on the main thread. A continuation that runs only when
 * the task faults takes the innermost exception and posts a rethrow to
 * VGEfiskalMain.MainSynchronizationContext, so the throw happens later inside that context and not
 * in the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Resto.Front.Api.MivoFen.Extensions
{
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    internal static class ExceptionExtension
    {
        private static void RethrowExceptionToMainThread(AggregateException aggregateException)
        {
            if (aggregateException == null)
            {
                return;
            }
            
            var baseException = aggregateException.GetBaseException();
            // Capturing keeps the original stack trace, so the rethrow on the main thread still
            // shows where the task failed.
            var exception = ExceptionDispatchInfo.Capture(baseException);
            VGEfiskalMain.MainSynchronizationContext.Post(ex => ((ExceptionDispatchInfo)ex).Throw(), exception);
        }

        internal static void RethrowExceptionToMainThread(this Task task)
        {
            task.ContinueWith
            (
                failedTask => RethrowExceptionToMainThread(failedTask.Exception),
                TaskContinuationOptions.OnlyOnFaulted
            );
        }
    }
}
