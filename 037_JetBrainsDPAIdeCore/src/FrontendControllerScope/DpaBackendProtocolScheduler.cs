/*
 * Hands actions to a scheduler that only becomes available later, through a property. Actions
 * queued before then are buffered in a list and, once a scheduler arrives, flushed in the order
 * they were queued; later actions go straight to the scheduler. One lock guards both paths, so a
 * flush and a Queue call cannot interleave.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.FrontendControllerScope
{
    //This class encapsulates a check for scheduler, that is not set until client is started
    [UsedImplicitly]
    public class DpaBackendProtocolScheduler
    {
        private IScheduler myScheduler;
        /// <summary>
        /// Created lazily on the first early Queue call and set back to null after the flush, so
        /// null means nothing is waiting.
        /// </summary>
        private List<Action> myDelayedActions;

        private readonly object myLockObj = new object();

        public DpaBackendProtocolScheduler(IReadonlyProperty<IScheduler> schedulerProperty, Lifetime lifetime)
        {
            schedulerProperty.AdviseOnce(lifetime, scheduler =>
            {
                lock (myLockObj)
                {
                    myScheduler = scheduler;
                    if (myDelayedActions != null)
                    {
                        foreach (var delayedAction in myDelayedActions)
                        {
                            myScheduler.Queue(delayedAction);
                        }

                        myDelayedActions = null;
                    }
                }
            });
        }

        public void Queue(Action action)
        {
            lock (myLockObj)
            {
                if (myScheduler != null)
                    myScheduler.Queue(action);
                else
                {
                    if (myDelayedActions == null)
                        myDelayedActions = new List<Action>();
                    myDelayedActions.Add(action);
                }
            }
        }
    }
}
