// Stands in for the profiler engine's model of the timeline's thread channels: the order they are shown in.
using System;
using JetBrains.Common.Timeline.EventLog.Interface;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.DataStructures.Visualization.Timeline.Channels;

namespace JetBrains.DotTrace.DataStructures.ViewModels.Timeline.Channels;

public interface ITimelineChannelsModel
{
  IDataProvider<Comparison<WithPayload<ThreadId, LongPayload>>> ComparisonProvider { get; }
}
