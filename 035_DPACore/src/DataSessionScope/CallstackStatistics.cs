/*
 * Counts sampled call stacks and, for trace logging, records which call trees and time ranges
 * resolved to each user method per thread. Both ReportCallStack and ReportMissingCallStack feed
 * ReportCore, which resolves each call-tree id once, caches whether any of its frames is user
 * code, and adds to per-type sample counters. The trace-only reports are gathered only while trace
 * logging is enabled. LogData writes the counters at info level and the hotspot detail at trace
 * level, turning tick sums into milliseconds with the latest ReportTimerResolution value.
 */
#nullable enable
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Common.Timeline.EventLog.Interface;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Units;
using JetBrains.Util;

namespace DPA.Core.DataSessionScope
{
    [UsedImplicitly]
    public class CallstackStatistics
    {
        /// <summary>
        /// Start and End are timestamps in the same units as the values passed to
        /// ReportResolvedHotspotParam.
        /// </summary>
        private record HotspotRange(int CallTree, ulong Start, ulong End);

        private record SampleStats
        {
            public long TotalSamples;
            public long HasUserCode;
            /// <summary>
            /// Derived, not stored: with 10 total samples and 7 having user code, this gives 3.
            /// </summary>
            public long OnlySystemCode => TotalSamples - HasUserCode;
        }

        public enum SampleType
        {
            Total,
            Missing,
            Reported,
        }

        private static readonly ILogger ourLogger = JetBrains.Util.Logging.Logger.GetLogger<CallstackStatistics>();

        private readonly ICallTree myCallTree;
        private ulong myTimerResolution;
        /// <summary>
        /// Keyed by call-tree id, so its Count is the number of distinct stacks seen across all
        /// sample types.
        /// </summary>
        private readonly Dictionary<int, bool> myHasUserCallstacks = [];
        private readonly Dictionary<SampleType, SampleStats> myStats = [];
        /// <summary>
        /// Nested by user method, then by thread, holding the tree indices that resolved to that
        /// method.
        /// </summary>
        private readonly Dictionary<int, Dictionary<ThreadId, HashSet<int>>> myResolvedTreeIndex = [];
        private readonly Dictionary<int, Dictionary<ThreadId, List<HotspotRange>>> myResolvedHotSpotIndex = [];

        public CallstackStatistics(ICallTree callTree)
        {
            myCallTree = callTree;
        }

        public void ReportCallStack(int eventCallTreeId)
        {
            // Each reported sample lands in two buckets, so Total always equals Reported plus
            // Missing.
            ReportCore(SampleType.Total, eventCallTreeId);
            ReportCore(SampleType.Reported, eventCallTreeId);
        }

        private void ReportCore(SampleType type, int callTreeId)
        {
            // Only the first sighting of an id resolves its stack; a failed lookup leaves
            // hasUserCode false, so a stack with no user frames is cached as system.
            if (!myHasUserCallstacks.TryGetValue(callTreeId, out var hasUserCode))
            {
                var candidate = myCallTree.ResolveStackTrace(callTreeId);
                foreach (var runtimeStackFrame in candidate.StackFrames)
                {
                    if (runtimeStackFrame.IsUserCode)
                    {
                        hasUserCode = true;
                        break;
                    }
                }

                myHasUserCallstacks.Add(callTreeId, hasUserCode);
            }

            // SampleStats is a reference type, so the increments below change the entry stored in
            // the dictionary.
            if (!myStats.TryGetValue(type, out var stats))
                myStats.Add(type, stats = new SampleStats());

            stats.TotalSamples++;
            if (hasUserCode) stats.HasUserCode++;
        }

        public void ReportMissingCallStack(int eventCallTreeId)
        {
            ReportCore(SampleType.Total, eventCallTreeId);
            // Missing stacks still go through ReportCore, so their ids are resolved and cached
            // like reported ones.
            ReportCore(SampleType.Missing, eventCallTreeId);
        }

        public void ReportResolvedTreeIndex(int treeIndex, int userMethod, ThreadId thread)
        {
            // These indexes are only ever printed through Trace, so nothing is stored when trace
            // is off.
            if (!ourLogger.IsTraceEnabled())
                return;

            if (!myResolvedTreeIndex.TryGetValue(userMethod, out var perTreeResolvedMethods))
                myResolvedTreeIndex.Add(userMethod, perTreeResolvedMethods = []);

            if (!perTreeResolvedMethods.TryGetValue(thread, out var treeIndices))
                perTreeResolvedMethods.Add(thread, treeIndices = []);

            // A HashSet drops repeated tree indices for the same method and thread.
            treeIndices.Add(treeIndex);
        }

        public void ReportResolvedHotspotParam(int userMethod, ThreadId thread, ulong startTime,
            ulong endTime, int treeIndex)
        {
            if (!ourLogger.IsTraceEnabled())
                return;

            if (!myResolvedHotSpotIndex.TryGetValue(userMethod, out var perTreeHotspots))
                myResolvedHotSpotIndex.Add(userMethod, perTreeHotspots = []);

            if (!perTreeHotspots.TryGetValue(thread, out var hotspotTimes))
                perTreeHotspots.Add(thread, hotspotTimes = []);

            // A List keeps every range, including repeats, so all of them count toward the
            // method's total.
            hotspotTimes.Add(new HotspotRange(treeIndex, startTime, endTime));
        }

        public void ReportTimerResolution(ulong timerResolution)
        {
            myTimerResolution = timerResolution;
        }

        public void LogData()
        {
            ourLogger.Info("Callstack statistics");
            foreach (var (type, stats) in myStats)
            {
                // The record's generated ToString prints TotalSamples, HasUserCode and the derived
                // OnlySystemCode.
                ourLogger.Info($"{type}:\t{stats}");
            }

            ourLogger.Info($"Unique call stacks: {myHasUserCallstacks.Count}");
            // A group appears only if at least one cached stack has that value.
            foreach (var stat in myHasUserCallstacks.GroupBy(t => t.Value))
            {
                ourLogger.Info("\t{0}:\t {1}", stat.Key ? "User" : "System", stat.Count());
            }

            ourLogger.Trace($"Detailed hotspots statistics: {myResolvedHotSpotIndex.Count}");
            // Each method's payload is the sum of End minus Start over all its ranges on every
            // thread, and methods are logged largest first.
            foreach (var hotspot in
                     myResolvedHotSpotIndex
                         .Select(hotspot => new
                             { methodId = hotspot.Key, payload = hotspot.Value.Values.SelectMany(ranges => ranges.Select(range => range.End - range.Start)).Sum(t => t), ranges = hotspot.Value })
                         .OrderByDescending(t => t.payload))
            {
                // Timer resolution is treated as ticks per second: 5,000 ticks at 1,000,000 gives
                // 5 ms.
                var duration = new UnitValue<TimeUnits>(hotspot.payload * 1_000.0 / myTimerResolution, TimeUnits.Millisecond);
                ourLogger.Trace($"\t{hotspot.methodId}: {duration}({duration.ToMajorPart()})");
                var perThreadHotspotsText = new StringBuilder();
                foreach (var (thread, ranges) in hotspot.ranges.OrderBy(t => t.Key))
                {
                    // One builder is reused, so it is cleared before each thread's line.
                    perThreadHotspotsText.Clear();
                    perThreadHotspotsText.Append($"\t\tThread#{thread} ({ranges.Count}): ");
                    // The earliest range's start becomes the baseline: ranges 100-150 and 200-260
                    // print as Start[100] [0-50], [100-160].
                    ulong? fromStart = default;
                    foreach (var range in ranges.OrderBy(t => t.Start))
                    {
                        if (fromStart is null)
                        {
                            perThreadHotspotsText.AppendFormat("Start[{0}] ", [range.Start]);
                            fromStart = range.Start;
                        }
                        else
                        {
                            perThreadHotspotsText.Append(", ");
                        }

                        perThreadHotspotsText.AppendFormat("[{0}-{1}]", range.Start - fromStart, range.End - fromStart);
                    }

                    ourLogger.Trace(perThreadHotspotsText.ToString());
                }
            }
        }
    }
}
