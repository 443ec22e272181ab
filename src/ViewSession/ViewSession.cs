using System;
using System.Threading;
using System.Windows.Threading;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>The UI thread that the plugin's views run on, since the host gives a plugin none.</summary>
    public static class ViewSession
    {
        private static Dispatcher dispatcher;

        public static void Initialize()
        {
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    ready.Set();
                    Dispatcher.Run();
                }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
            }
        }

        // The shutdown runs on the dispatcher's own thread, where it ends Dispatcher.Run.
        public static void Shutdown() => dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(dispatcher.InvokeShutdown));
    }
}
