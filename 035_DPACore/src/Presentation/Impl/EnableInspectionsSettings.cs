/*
 * Computes which inspection issue types are effectively enabled and which the user requested, and
 * republishes both maps as main-thread properties. A type is requested unless the enable entry
 * stores false for it. It is enabled only if requested and not switched off by the combined SQL
 * auto-disable condition or by the matching ASP auto-disabled flag. UpdateSettings rebuilds both
 * dictionaries from scratch. It runs once during construction, immediately whenever one of those
 * flags changes, and through a one-second grouping event after settings changes that touch the
 * enable entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Threading;
using JetBrains.Util;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public class EnableInspectionsSettings : IEnableInspectionsSettings
  {
    private readonly IContextBoundSettingsStoreLive myBoundSettings;
    private readonly IReadonlyProperty<bool> myDisableSqlInspections;
    private readonly IReadonlyProperty<bool> myAspControllerActionDurationAutoDisabledInspection;
    private readonly IReadonlyProperty<bool> myAspHandlerDurationAutoDisabledInspection;
    private readonly IReadonlyProperty<bool> myAspViewComponentDurationAutoDisabledInspection;
    private readonly IViewableProperty<IReadOnlyDictionary<IssueType, bool>> myEnabledInspectionsController =
      new ViewableProperty<IReadOnlyDictionary<IssueType, bool>>();
    private readonly IViewableProperty<IReadOnlyDictionary<IssueType, bool>> myRequestedInspectionsController =
      new ViewableProperty<IReadOnlyDictionary<IssueType, bool>>();

    public EnableInspectionsSettings(
      ISettingsStore settingsStore,
      ISolution solution,
      IShellLocks shellLocks,
      ISqlDisableDevartMonitor sqlDisableDevartMonitor,
      IAspAutoDisabledSettings aspAutoDisabledSettings,
      IScopeRunner scopeRunner,
      Lifetime lifetime)
    {
      {
        // This application-wide binding is used only to read the debug-allocation and SQL
        // auto-disable settings below; the field is rebound to the solution context further down.
        myBoundSettings = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);

        EnableAllocationsUnderDebugging = myBoundSettings.GetValueProperty2(lifetime,
            DpaSettings.IsEnabledInDebugExpr, ApartmentForNotifications.Primary(shellLocks))
          .AsReadOnly(lifetime);

        // SQL inspections count as auto-disabled only when the monitor reports SQL disabled and
        // the auto-disable setting is on; disabled true with auto-disable false gives false, so
        // they stay enabled.
        myDisableSqlInspections = sqlDisableDevartMonitor.IsSqlDisabled.AsReadOnly(lifetime).Compose(lifetime,
          myBoundSettings.GetValueProperty2(lifetime, DpaSettings.IsSqlAutoDisableExpr,
            ApartmentForNotifications.Primary(shellLocks)).AsReadOnly(lifetime),
          (disable, autoDisable) => disable && autoDisable);

        // Flag changes trigger an immediate, ungrouped rebuild, unlike settings-store changes.
        myDisableSqlInspections.Change.Advise(lifetime, _ => UpdateSettings());

        myAspControllerActionDurationAutoDisabledInspection =
          aspAutoDisabledSettings.IsAutoDisabledAspControllerActionDurationInspection;

        myAspControllerActionDurationAutoDisabledInspection.Change.Advise(lifetime, _ => UpdateSettings());

        myAspHandlerDurationAutoDisabledInspection =
          aspAutoDisabledSettings.IsAutoDisabledAspHandlerDurationInspection;

        myAspHandlerDurationAutoDisabledInspection.Change.Advise(lifetime, _ => UpdateSettings());

        myAspViewComponentDurationAutoDisabledInspection =
          aspAutoDisabledSettings.IsAutoDisabledAspViewComponentDurationInspection;

        myAspViewComponentDurationAutoDisabledInspection.Change.Advise(lifetime, _ => UpdateSettings());

        // From here on UpdateSettings reads and SetEnable writes through the solution context, not
        // the application-wide one.
        myBoundSettings =
          settingsStore.BindToContextLive(lifetime,
            ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));

        var indexedEntry = settingsStore.Schema
          .GetIndexedEntry<DpaSettings, IssueType, bool>(DpaSettings.EnableInspectionsExpr);

        // Collapses a burst of settings changes into one UpdateSettings call after a one-second
        // window.
        var updateProvider = shellLocks.GroupingEvents.CreateEvent(lifetime, "DpaEnableInspectionsUpdatedGrouping",
          TimeSpan.FromSeconds(1.0), Rgc.Invariant, UpdateSettings);

        myBoundSettings.Changed.Advise(lifetime, args =>
        {
          // Only change batches that include the enable-inspections indexed entry schedule a
          // rebuild; other settings changes are ignored here.
          if (args.ChangedEntries.Contains(indexedEntry))
            updateProvider.Incoming.Fire();
        });
      }

      // Runs before the main-thread properties are created, so both controllers already hold
      // dictionaries when they are wrapped.
      UpdateSettings();

      EnabledInspections = scopeRunner.GetMainThreadProperty(myEnabledInspectionsController);
      RequestedInspections = scopeRunner.GetMainThreadProperty(myRequestedInspectionsController);
    }

    public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> RequestedInspections { get; }
    public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> EnabledInspections { get; }
    public IReadonlyProperty<bool> EnableAllocationsUnderDebugging { get; }

    private void UpdateSettings()
    {
      // Reads the settings key once; the indexed lookups below default to true for issue types
      // with no stored value.
      var store = myBoundSettings.GetKey<DpaSettings>(SettingsOptimization.OptimizeDefault);
      
      myEnabledInspectionsController.Value =
        EnumEx.GetValues<IssueType>().ToDictionary(issueType => issueType, issueType =>
        {
          // A stored false wins over every auto-disable rule.
          if (!store.EnableInspections.Get(issueType, true))
            return false;

          switch (issueType)
          {
            case IssueType.SqlCommandCount:
            case IssueType.SqlRecordCount:
            case IssueType.SqlConnectionCount:
            case IssueType.SqlCommandDuration:
              // All four SQL types share one switch, e.g. SqlRecordCount stored as enabled still
              // yields false while the combined SQL condition is true.
              return !myDisableSqlInspections.Value;
            case IssueType.AspControllerActionDuration:
              return !myAspControllerActionDurationAutoDisabledInspection.Value;
            case IssueType.AspHandlerDuration:
              return !myAspHandlerDurationAutoDisabledInspection.Value;
            case IssueType.AspViewComponentDuration:
              return !myAspViewComponentDurationAutoDisabledInspection.Value;
            default:
              // Types without an auto-disable rule follow the stored value alone.
              return true;
          }
        });

      // Ignores every auto-disable flag, so an auto-disabled ASP or SQL inspection can be
      // requested yet not enabled.
      myRequestedInspectionsController.Value =
        EnumEx.GetValues<IssueType>().ToDictionary(issueType => issueType,
          issueType => store.EnableInspections.Get(issueType, true));
    }

    /// <summary>
    /// Writes through the solution-context binding; the resulting Changed event reaches
    /// UpdateSettings through the grouped event.
    /// </summary>
    public void SetEnable(IssueType type, bool modelValue)
    {
      myBoundSettings.SetIndexedValue(DpaSettings.EnableInspectionsExpr, type, modelValue);
    }
  }
}
