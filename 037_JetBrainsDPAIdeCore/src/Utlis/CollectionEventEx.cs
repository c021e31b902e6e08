/*
 * Turns a collection's add/remove events into an observable count whose updates are throttled by a
 * grouping event from the shell locks. Changes that keep the count on the same side of zero are
 * batched and published after the span. A change between empty and non-empty is published at once
 * and cancels any pending batched update. The second overload counts only items matching a filter
 * and keeps a running count instead of recounting.
 */
namespace JetBrains.DPA.Ide.Core.Utlis
{
    using System;
    using System.Linq;
    using JetBrains.Application.Threading;
    using JetBrains.Collections.Viewable;
    using JetBrains.Common.Util.DataPipes;
    using JetBrains.DataFlow;
    using JetBrains.Lifetimes;

    public static class CollectionEventEx
    {
        public static IDataController<int> ThrottlingCountController<T>(this IReadonlyCollectionEvents<T> readonlyCollectionEvents, Lifetime lifetime, IShellLocks shellLocks, TimeSpan span)
        {
            var countController = DataProviders.Create(readonlyCollectionEvents.Count);

            var previousCount = readonlyCollectionEvents.Count;
            // The callback reads the count when it fires, so a delayed update publishes the latest
            // value, not the value when it was scheduled.
            var groupingEvent = shellLocks.CreateGroupingEvent(lifetime, "FastCountController", span, () => countController.Value = readonlyCollectionEvents.Count);
            readonlyCollectionEvents.AddRemove.Advise(lifetime, () =>
            {

                // Example: going from 3 to 4 items is batched, while going from 1 to 0 publishes 0
                // immediately so the empty state is never reported late.
                if (previousCount > 0 == readonlyCollectionEvents.Count > 0)
                {
                    groupingEvent.FireIncomingDontProlongate();
                }
                else
                {
                    groupingEvent.CancelIncoming();
                    countController.Value = readonlyCollectionEvents.Count;
                }

                previousCount = readonlyCollectionEvents.Count;
            });

            return countController;
        }
        
        public static IDataController<int> ThrottlingCountController<T>(this IReadonlyCollectionEvents<T> readonlyCollectionEvents, Lifetime lifetime, IShellLocks shellLocks, TimeSpan span, Func<T, bool> filter)
        {
            // The running count is then adjusted per event, so the filter must give the same
            // answer for an item on removal as on addition, or the count drifts.
            var currentCount = readonlyCollectionEvents.Where(filter).Count();

            var countController = DataProviders.Create(currentCount);

            var previousCount = currentCount;
            var groupingEvent = shellLocks.CreateGroupingEvent(lifetime, "FastCountController", span, () => countController.Value = currentCount);
            readonlyCollectionEvents.AddRemove.Advise(lifetime, args =>
            {
                if (!filter(args.Value))
                    return;

                switch (args.Action)
                {
                    case AddRemove.Add:
                        ++currentCount;
                        break;
                    case AddRemove.Remove:
                        --currentCount;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (previousCount > 0 == currentCount > 0)
                {
                    groupingEvent.FireIncomingDontProlongate();
                }
                else
                {
                    groupingEvent.CancelIncoming();
                    countController.Value = currentCount;
                }

                previousCount = currentCount;
            });

            return countController;
        }
    }
}
