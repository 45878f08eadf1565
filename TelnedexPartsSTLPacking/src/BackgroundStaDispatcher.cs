/*
 * Runs a WPF Dispatcher message loop on its own background STA thread and lets callers queue work
 * onto it, either waiting with Invoke or returning at once with BeginInvoke. The constructor
 * blocks until that thread has captured its dispatcher, so both methods can use it as soon as
 * construction returns.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;

namespace Telnedex.Parts.STLPacking
{
    public class BackgroundStaDispatcher
    {
        private Dispatcher _dispatcher;

        public BackgroundStaDispatcher(string name)
        {
            var dispatcherReadyEvent = new AutoResetEvent(false);
            var dispatcherThread = new Thread(() =>
            {
                _dispatcher = Dispatcher.CurrentDispatcher;
                // Exceptions escaping queued actions are traced and marked handled, so
                // Dispatcher.Run keeps the loop alive.
                _dispatcher.UnhandledException += delegate (object sender, DispatcherUnhandledExceptionEventArgs e)
                {
                    Trace.WriteLine($"*** Exception in BackgroundStaDispatcher. {e}");
                    e.Handled = true;
                };
                dispatcherReadyEvent.Set();

                Dispatcher.Run();
            })
            {
                Name = string.Format("BackgroundStaDispatcher({0})", name)
            };
            dispatcherThread.SetApartmentState(ApartmentState.STA);
            dispatcherThread.IsBackground = true;
            dispatcherThread.Start();
            // Waits until the thread has assigned _dispatcher; without this an early Invoke could
            // find it still null.
            dispatcherReadyEvent.WaitOne();
        }

        public void Invoke(Action action)
        {
            _dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }
    }
}
