/*
 * Plugin entry point. The constructor checks for trial expiry, installs a shared synchronization
 * context on the constructing thread, and calls Subscribe on a composite of disposables. Dispose
 * calls Unsubscribe on that same composite.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.MivoFen.Extensions;

namespace Resto.Front.Api.MivoFen
{
    [PluginLicenseModuleId(21091001)]
    public class VGEfiskalMain : IFrontPlugin, IDisposable
    {
        /// <summary>
        /// One shared context instance, exposed internally so other code can post to it.
        /// </summary>
        internal static readonly SynchronizationContext MainSynchronizationContext = new SynchronizationContext();
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private static readonly TimeSpan TrialPeriod = TimeSpan.FromDays(7);

        public VGEfiskalMain()
        {
            if (IsTrialVersionExpired())
            {
                PluginContext.Shutdown("VELVADOR eFiscal Plugin trial version expired");
                return;
            }

            SynchronizationContext.SetSynchronizationContext(MainSynchronizationContext);     

            try
            {
                // A failure is logged instead of rethrown, so plugin construction still completes.
                subscriptions.Subscribe();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Logs a debug message and returns false, so the constructor always continues.
        /// </summary>
        private static bool IsTrialVersionExpired()
        { 
            PluginLog.DebugInfo(PluginContext.Log, "Prod version. No check for trial");
            return false;
        }


        public void Dispose()
        {
            subscriptions.Unsubscribe();
        }

    }
}
