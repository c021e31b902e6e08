/*
 * Extension methods that subscribe to reactive signals for a lifetime and run the handler on
 * Avalonia's UI thread.
 */
using System;
using JetBrains.AvaloniaExternal.Core.Rd;
using Avalonia.Threading;
using JetBrains.AvaloniaExternal.Core.Rd.Ide;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace JetBrains.AvaloniaExternal.Host.Extensions {
    public static class ProtocolAvaloniaExtensions {
        /// <summary>
        /// Runs inline when already on the UI thread, so the handler finishes before the signal
        /// callback returns. Otherwise it is posted and runs later.
        /// </summary>
        private static void InvokeOnUiThread(Action action) {
            if (Dispatcher.UIThread.CheckAccess())
                action();
            else
                Dispatcher.UIThread.Post(action);
        }

        public static void AdviseOnUiThread<T>(this ISource<T> signal, Lifetime lifetime, Action<T> action) =>
            signal.Advise(lifetime, v => {
                InvokeOnUiThread(() => action(v));
            });

        /// <summary>
        /// Unlike AdviseOnUiThread, this always posts, even from the UI thread, so the action is
        /// always deferred.
        /// </summary>
        public static void ScheduleOnUiThread<T>(this ISource<T> signal, Lifetime lifetime, Action<T> action) =>
            signal.Advise(lifetime, v => {
                Dispatcher.UIThread.Post(() => action(v));
            });

        public static void AdviseOnUiThread<T>(this DataFlow.ISignal<T> signal, Lifetime lifetime, Action<T> action) =>
            signal.Advise(lifetime, v => {
                InvokeOnUiThread(() => action(v));
            });

        public static void AdviseOnUiThread<T>(this ISource<T> signal, Lifetime lifetime, Action<T> action,
                                               Func<T, bool> condition) =>
            signal.Advise(lifetime, v => {
                // The condition is checked on the UI thread when the action runs, not when the
                // value is fired.
                InvokeOnUiThread(() => {
                    if (condition(v))
                        action(v);
                });
            });

        /// <summary>
        /// Unit-valued signals take a parameterless action, and the fired value is ignored.
        /// </summary>
        public static void AdviseOnUiThread(this ISource<Unit> signal, Lifetime lifetime, Action action) =>
            signal.Advise(lifetime, _ => {
                InvokeOnUiThread(action);
            });
    }
}
