/*
 * Sets the order of thread channels on the timeline. The order is built once in the constructor
 * and published through a constant provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Common.Timeline.EventLog.Interface;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Transforms;
using JetBrains.DotTrace.Common.UI.Timeline.ModelObjects;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.Payloads.Synchronization.Queries;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.DotTrace.DataStructures.Other.Selection;
using JetBrains.DotTrace.DataStructures.ViewModels.Timeline.Channels;
using JetBrains.DotTrace.DataStructures.Visualization.Timeline.Channels;
using JetBrains.DotTrace.DataStructures.Visualization.Timeline.ModelObjects;
using JetBrains.DotTrace.Features;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Timeline;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Timeline.Model;
using JetBrains.DotTrace.Features.Timeline.Threads;
using JetBrains.DotTrace.Features.ViewModels.Timeline.Channels.Interaction;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot.ComponentState;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.Util.Collections;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features.Timeline
{
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderThreadChannelsModel : IHideImplementation<ChannelsContainer>, ITimelineChannelsModel
  {
    /// <summary>
    /// Never changes after construction, so anything that reads it always sees the same ordering
    /// rule.
    /// </summary>
    public IDataProvider<Comparison<WithPayload<ThreadId, LongPayload>>> ComparisonProvider { get; }

    public RiderThreadChannelsModel(IThreadDescriptorProvider threadDescriptorProvider, IThreadNameProvider threadNameProvider)
    {
      // Channels are sorted by payload in reverse order, and ties are broken by the thread ID
      // comparer built from the descriptor and name providers. For example, with payloads that
      // order like their numbers, a thread with 30 comes before a thread with 10. Two threads that
      // both have 20 are ordered by their descriptors and names.
      var comparer = Comparer.ThenBy(Comparer.Invert(Comparer.Create<WithPayload<ThreadId, LongPayload>, LongPayload>(it => it.Payload)), it => it.Item, ThreadIdComparer.Build(threadDescriptorProvider, threadNameProvider));
      // Publishes the Compare method of the comparer built above as a constant delegate.
      ComparisonProvider = DataProviders.CreateConst<Comparison<WithPayload<ThreadId, LongPayload>>>(comparer.Compare);
    }
  }
}
