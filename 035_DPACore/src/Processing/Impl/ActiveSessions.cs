/*
 * Holds one session list and one subscription counter starting at 0, and exposes each through two
 * interfaces: read-only for IActiveSessionsFacade and writable for IActiveSessionsEvents. Both
 * interfaces return the same instances, so changes made through the events side are seen by facade
 * readers.
 */
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
    [UsedImplicitly]
    internal class ActiveSessions : IActiveSessionsFacade, IActiveSessionsEvents
    {
        private readonly ICollectionEvents<ISession> mySessions = new ListEvents<ISession>("ActiveSessions");
        private readonly IViewableProperty<int> myActiveSubscriptionsCount = new ViewableProperty<int>(0);
    
        IReadonlyCollectionEvents<ISession> IActiveSessionsFacade.Sessions => mySessions;
        ICollectionEvents<ISession> IActiveSessionsEvents.Sessions => mySessions;
    
        IReadonlyProperty<int> IActiveSessionsFacade.ActiveSubscriptionsCount => myActiveSubscriptionsCount;
        IViewableProperty<int> IActiveSessionsEvents.ActiveSubscriptionsCount => myActiveSubscriptionsCount;
    }
}
