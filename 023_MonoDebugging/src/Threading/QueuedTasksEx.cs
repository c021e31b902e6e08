using System;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Threading
{
    public static class QueuedTasksEx
    {
        private static readonly Action ourEmptyAction = () => { };

        /// <summary>
        /// Adds tasks to the queue to force pumper thread to process queues and check condtion again.
        /// </summary>
        public static void ForcePumperThreadCheckCondition(this IQueuedTasks queuedTasks) {
            var description = "Action to force pumper thread to check condition again";
            queuedTasks.QueueRuntimeEventToMainThread(description, ourEmptyAction);
            queuedTasks.QueueUserRequestToMainThread(description, ourEmptyAction);
        }

        /// <summary>
        /// Tries to handle all queued after which lifetime is canceled. 
        /// </summary>
        /// <param name="lifetime">lifetime.IsCancellationRequest is used as condition for <see cref="IQueuedTasks.Pump"/></param>
        public static void TryPump(this IQueuedTasks queuedTasks, Lifetime lifetime) {
            lifetime.ThrowIfNotAlive();
            queuedTasks.PumpWhilePossible(TimeSpan.FromMilliseconds(200), lifetime);
            lifetime.ThrowIfNotAlive();
        }
    }
}
