/*
 * Shows a WPF window modally on a new STA thread and blocks the caller until the window closes,
 * then returns what resultExtractor reads from it. The factory, ShowDialog and the extractor all
 * run on that thread, so the window is only touched by the thread that created it. That thread's
 * dispatcher is shut down afterwards.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Resto.Front.Api.MivoFen.UI
{
    internal static class WindowStarter
    {
        public static TResult StartWindow<TWindow, TResult>(
            Func<TWindow> factory,
            Func<TWindow, TResult> resultExtractor)
            where TWindow : Window
        {
            TResult result = default(TResult);
            var thread = new Thread(() =>
            {
                var window = factory();
                window.ShowActivated = true;
                Dispatcher.CurrentDispatcher.Invoke(() => PutWindowForeground(window));
                window.ShowDialog();
                result = resultExtractor(window);
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            });
            // WPF windows need a single-threaded apartment; this must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);

            thread.Start();
            thread.Join();

            return result;
        }

        private static void PutWindowForeground(Window window)
        {
            try
            {
                window.Activate();
                window.Topmost = true;
                window.Focus();
            }
            catch (System.Exception)
            {
                // bringing the window to the foreground is not essential
            }
            
        }
    }
}
