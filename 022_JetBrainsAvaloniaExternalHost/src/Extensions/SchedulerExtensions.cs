/*
 * Adds a lifetime-aware Queue overload: the action is queued as usual but skipped if the lifetime
 * has ended by the time it runs.
 */
using System;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.AvaloniaExternal.Host.Extensions {
    public static class SchedulerExtensions {
        public static void Queue(this IScheduler scheduler, Lifetime lifetime, Action action) {
            scheduler.Queue(() => {
                if (lifetime.IsNotAlive) return;
                action();
            });
        }
    }
}
