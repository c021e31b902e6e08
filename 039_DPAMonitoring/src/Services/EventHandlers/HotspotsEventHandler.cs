/*
 * Turns the hotspots reported by the provider into monitoring issues and keeps them in step on
 * each timer tick, while hotspot inspection is enabled and the calculator can convert ticks to
 * times. The tick callback shares two collections captured here: previousHotspots maps each
 * reported method id to its issue, and updatedHotspots holds, during a tick, the ids not yet
 * reported again. Reported ids are added or extended, and any id left over is removed from both
 * the map and the data container.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DPA.Core.Session.Metadata;
using DPA.Core.Settings;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.Lifetimes;
using JetBrains.Threading;

namespace DPA.Monitoring.Services.EventHandlers
{
  public class HotspotsEventHandler
  {
    public HotspotsEventHandler(Lifetime lifetime, IHotspotsProvider provider, ClrSessionTickCalculator calculator, IMonitoringSessionDataContainer dataContainer, 
                                TimerService timer, ISessionMethods sessionMethods, IMonitoringSharedSettings settings)
    {
      var previousHotspots = new ConcurrentDictionary<int, Issue>();
      var updatedHotspots = new HashSet<int>();

      timer.Tick.Advise(lifetime, _ =>
        {
          if (!settings.IsEnabledPerformanceHotspotInspection.Value || !calculator.CanConvert)
            return;
        
          // Starts from every known id and strikes off each one reported below, so for known ids
          // {1, 2} and reported ids {2, 3}, 3 becomes a new issue, 2 is extended and 1 is removed.
          updatedHotspots.Clear();
          updatedHotspots.UnionWith(previousHotspots.Keys);

          foreach (var hotspot in provider.GetHotSpots(settings.PerformanceHotspotIssuesCount.Value, settings.PerformanceHotspotInspectionThreshold.Value))
          {
            previousHotspots.AddOrUpdate(key: hotspot.Item1,
                                         addValueFactory: id => dataContainer.AddIssueWithMultipleRanges(MonitoringDataKind.Hotspot, hotspot.Item2.Ranges.Select(range => (calculator.ToDateTime(range.Start), calculator.ToDateTime(range.End))), hotspot.Item2.Duration, 
                                                                                                         IssuePayload(hotspot.Item1)),
                                         updateValueFactory: (id, issue) =>
                                       {
                                         // A payload's ranges are only ever appended, so the
                                         // ranges past the issue's current count are the new ones:
                                         // an issue with 2 ranges and a payload with 3 gets only
                                         // the third.
                                         if (issue.Ranges.Count < hotspot.Item2.Ranges.Count)
                                         {
                                           dataContainer.AddIssueRanges(issue, hotspot.Item2.Ranges.Skip(issue.Ranges.Count)
                                                                                .Select(range => (calculator.ToDateTime(range.Start), calculator.ToDateTime(range.End))), hotspot.Item2.Duration);
                                         }

                                         return issue;
                                       });
            updatedHotspots.Remove(hotspot.Item1);
          }

          foreach (var itemToRemove in updatedHotspots)
          {
            if (previousHotspots.TryRemove(itemToRemove, out var issue))
              dataContainer.RemoveIssue(issue);
          }
        }
      );


      IssuePayload IssuePayload(int managedMethodId)
      {
        var methodUid = FunctionUIDm.Create(FunctionType.Method, (ulong)managedMethodId, 0);
        return new IssuePayload(new HotspotPayload(methodUid, sessionMethods?.GetMetadataMethod(managedMethodId).MethodNameParts));
      }
    }
  }
}
