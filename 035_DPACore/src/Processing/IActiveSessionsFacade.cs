/*
 * Read-only view of the active sessions and of the active subscription count, both of which can be
 * observed.
 */
using DPA.Core.Session;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
    public interface IActiveSessionsFacade
    {
        IReadonlyCollectionEvents<ISession> Sessions { get; }
        
        IReadonlyProperty<int> ActiveSubscriptionsCount { get; }
    }
}
