/*
 * Sorts thread channels with the comparison that the thread channels model provides. A stub thread
 * source marks thread 1 as the main thread and names every thread "worker".
 */
using System.Linq;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Timeline.EventLog.Interface;
using JetBrains.DotTrace.DataStructures.Visualization.Timeline.Channels;
using JetBrains.DotTrace.Features.Timeline.Threads;
using JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features.Timeline;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class ThreadChannelsTests
{
  private sealed class Threads : IThreadDescriptorProvider, IThreadNameProvider
  {
    public bool IsMainThread(ThreadId thread) => thread.Value == 1;
    public string GetName(ThreadId thread) => "worker";
  }

  [Fact]
  public void ThreadChannelsGoLargestPayloadFirstAndEqualPayloadsByThread()
  {
    var threads = new Threads();
    var compare = new RiderThreadChannelsModel(threads, threads).ComparisonProvider.GetValue();
    var channels = new[] { (3u, 30L), (2u, 10L), (1u, 30L), (4u, 30L) }
      .Select(c => new WithPayload<ThreadId, LongPayload>(new ThreadId(c.Item1), new LongPayload(c.Item2))).ToList();

    // Larger payloads come first, so thread 2 with 10 comes last. The three channels with 30 are
    // ordered 1, 3, 4 by thread id. Thread 1 is also the main thread here, so this case does not
    // tell main-thread-first apart from ascending id.
    channels.Sort(compare);

    Assert.Equal(new uint[] { 1, 3, 4, 2 }, channels.Select(c => c.Item.Value));
  }
}
