/*
 * Turns node IDs selected in the snapshots list into a data rule that carries the matching live
 * recent snapshots. The IDs are resolved through the IdMap given to the constructor.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.Common.Util.Shell.Actions;
using JetBrains.Diagnostics;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Rd.Base;
using JetBrains.Util;
using JetBrains.Util.Extension;
using JetBrains.Util.Logging;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotsList
{
  public class SnapshotsListDataRuleProvider
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SnapshotsListDataRuleProvider>();
    private readonly IdMap<ILiveRecentSnapshot> myIdMap;

    public SnapshotsListDataRuleProvider(IdMap<ILiveRecentSnapshot> idMap)
    {
      myIdMap = idMap;
    }
    
    /// <summary>
    /// This is an iterator, so the trace and the lookups run only when the result is enumerated. A
    /// null or empty list yields no rules at all, not an empty rule.
    /// </summary>
    public IEnumerable<IDataRule> GetDataRules([CanBeNull] List<string> nodeIds)
    {
      ourLogger.Trace("GetDataRules nodeIds:" + nodeIds.PrintToString());
      if (nodeIds.IsNullOrEmpty())
      {
        yield break;
      }

      // IDs missing from the map resolve to null and are dropped, so the rule can hold fewer
      // snapshots than IDs were given.
      var snapshots = nodeIds.SelectNotNull(id => myIdMap.TryGetNode(id, out var recentSnapshot) ? recentSnapshot : null);
      yield return DefaultDataRules.CreateDataRule(RecentSnapshotActionBase.RecentSnapshots, snapshots.AsList());
    }
  }
}
