/*
 * Turns the user's inspection settings into the flag set and monitoring options passed to the data
 * collector, and reports which inspections ended up active. GetCollectorParameters walks the
 * enabled inspections and ORs in the collection flags each one needs. It then adds rundown
 * metadata when attaching. If shared monitoring settings exist and their start mode allows it, it
 * also adds allocation sampling and the monitoring refresh and provider values.
 * GetChildSessionCollectorParameters derives a child session's parameters from an existing set.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class CollectorParametersService : ICollectorParametersService
  {
    /// <summary>
    /// Supplies the per-inspection enabled map and the switch that allows allocation inspections
    /// while debugging.
    /// </summary>
    private readonly IEnableInspectionsSettings myEnableInspectionsSettings;
    /// <summary>
    /// May be null. When it is, results never carry monitoring values or the extra allocation
    /// sampling that monitoring adds.
    /// </summary>
    [CanBeNull]
    private readonly IMonitoringSharedSettings myMonitoringSharedSettings;

    public CollectorParametersService(
      Lifetime lifetime,
      [NotNull] IEnableInspectionsSettings enableInspectionsSettings,
      IMonitoringSharedSettings monitoringSharedSettings = null)
    {
      myEnableInspectionsSettings = enableInspectionsSettings ?? throw new ArgumentNullException(nameof(enableInspectionsSettings));
      myMonitoringSharedSettings = monitoringSharedSettings;
    }

    /// <summary>
    /// Only the flags are carried over, so refresh interval and provider settings are dropped. For
    /// example, RuntimeMetadata|AllocationSampling becomes RuntimeMetadata|IsChildSession.
    /// </summary>
    public CollectorParameters GetChildSessionCollectorParameters(CollectorParameters collectorParameters)
    {
      return new CollectorParameters(
        (collectorParameters.Flags | CollectFlags.IsChildSession) & ~CollectFlags.AllocationSampling
      );
    }

    public CollectorParameters GetCollectorParameters(
      bool underDebugging,
      bool isAttach,
      out ICollection<IssueType> activeInspections)
    {
      var parameters = CollectFlags.None;

      // Sized to the number of issue types so the list never has to grow, since each type is added
      // at most once per settings entry.
      activeInspections = new List<IssueType>(IssueTypeEx.IssueTypesCount);
      // Disabled entries are skipped, so they add neither flags nor an active inspection.
      foreach (var (issueType, isEnabled) in myEnableInspectionsSettings.EnabledInspections.Value)
      {
        if (!isEnabled)
          continue;

        switch (issueType)
        {
          case IssueType.AllocationClosure:
          case IssueType.AllocationLoh:
          // The three allocation inspections share one rule. Under a debugger they are dropped
          // entirely, adding no flags and not counted as active, unless the
          // allocations-under-debugging setting is on.
          case IssueType.AllocationTopSoh:
            // Running under debugger, but user wants to skip allocations collection under debugging
            if (underDebugging && !myEnableInspectionsSettings.EnableAllocationsUnderDebugging.Value)
              continue;
            activeInspections.Add(issueType);
            // Flags are ORed, so several inspections needing the same flag combine without
            // duplication.
            parameters |= CollectFlags.RuntimeMetadata | CollectFlags.AllocationSampling;
            break;
          case IssueType.SqlCommandCount:
            activeInspections.Add(issueType);
            parameters |= CollectFlags.RuntimeMetadata | CollectFlags.EfSqlCommandExecuting | CollectFlags.SystemSqlCommandBefore | CollectFlags.MicrosoftSqlCommandBefore | CollectFlags.JbSqlCommandExecuting;
            break;
          case IssueType.SqlRecordCount:
            activeInspections.Add(issueType);
            parameters |= CollectFlags.RuntimeMetadata | CollectFlags.EfSqlCommandExecuting | CollectFlags.EfSqlDataReader | CollectFlags.JbSqlCommandExecuting | CollectFlags.JbSqlDataReader;
            break;
          case IssueType.SqlConnectionCount:
            activeInspections.Add(issueType);
            parameters |= CollectFlags.RuntimeMetadata | CollectFlags.EfSqlConnection | CollectFlags.SystemSqlConnection | CollectFlags.MicrosoftSqlConnection | CollectFlags.JbSqlConnection;
            break;
          case IssueType.SqlCommandDuration:
            activeInspections.Add(issueType);
            parameters |= CollectFlags.DispatchDebugger | CollectFlags.RuntimeMetadata | CollectFlags.EfSqlCommandExecuting | CollectFlags.EfSqlCommandExecuted | CollectFlags.SystemSqlCommandBefore | CollectFlags.SystemSqlCommandAfter | CollectFlags.MicrosoftSqlCommandBefore | CollectFlags.MicrosoftSqlCommandAfter | CollectFlags.JbSqlCommandExecuting | CollectFlags.JbSqlCommandExecuted;
            break;
          case IssueType.AspControllerActionDuration:
            activeInspections.Add(issueType);
            parameters |= CollectFlags.DispatchDebugger | CollectFlags.RuntimeMetadata | CollectFlags.AspController;
            break;
          case IssueType.AspHandlerDuration:
            activeInspections.Add(issueType);
            parameters |= CollectFlags.DispatchDebugger | CollectFlags.RuntimeMetadata | CollectFlags.AspHandler;
            break;
          case IssueType.AspViewComponentDuration:
            activeInspections.Add(issueType);
            parameters |= CollectFlags.DispatchDebugger | CollectFlags.RuntimeMetadata | CollectFlags.AspViewComponent;
            break;
          // Any issue type without a case here throws, so a new IssueType needs its own case
          // before it can be enabled.
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      // Every case above sets RuntimeMetadata, so any active inspection leads here. For example,
      // attaching with only SqlConnectionCount enabled also adds RundownMetadata, while a launch
      // (isAttach false) does not.
      if (parameters.HasFlag(CollectFlags.RuntimeMetadata) && isAttach)
        parameters |= CollectFlags.RundownMetadata;

      // Without monitoring settings, or with monitoring off for this debug state, only the
      // inspection flags are returned.
      if (myMonitoringSharedSettings == null || !IsMonitoringEnabled(underDebugging))
        return new CollectorParameters(Flags: parameters);

      // Monitoring forces AllocationSampling even when no allocation inspection is active.
      return new CollectorParameters(
        Flags: parameters | CollectFlags.AllocationSampling,
        RefreshInterval: myMonitoringSharedSettings.RefreshInterval.Value,  
        MetricsProviderInfo: myMonitoringSharedSettings.MetricsProviderInfo.Value, 
        EventCountersProviders: myMonitoringSharedSettings.EventCountersProviders.Value);
    }

    /// <summary>
    /// A null settings object or null start mode yields false. An unknown enum value throws.
    /// </summary>
    private bool IsMonitoringEnabled(bool underDebugging)
    {
      switch (myMonitoringSharedSettings?.StartMode?.Value)
      {
        case null:
          return false;

        case MonitoringStartMode.Active:
          return true;

        case MonitoringStartMode.Disabled:
          return false;

        case MonitoringStartMode.StartWithoutDebugging:
          return underDebugging;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
