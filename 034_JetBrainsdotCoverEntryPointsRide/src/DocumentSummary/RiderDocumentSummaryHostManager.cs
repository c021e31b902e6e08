/*
 * Keeps the protocol model's per-editor document summary indicators in step with backend
 * presenters. The constructor mirrors the application-wide show-indicator setting into the model's
 * IsEnabled flag and reports a statistics event on each Engaged signal. While a workspace is
 * active, it also creates a DocumentSummaryPresenter for each host text control. Each presenter's
 * new presentations are converted and written into Indicators under that editor's id. Both the
 * presenter and the indicator are removed when the editor's lifetime ends.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.dotCover.EntryPoints.Rider.Backend.RdModel;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.dotCover.Model.Settings;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.TextControls;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.TextControl;
using LifetimeDefinition = JetBrains.Lifetimes.LifetimeDefinition;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.DocumentSummary
{
  [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
  public class RiderDocumentSummaryHostManager
  {
    [NotNull]
    private readonly RdDotCoverDocumentSummaryHost myDocumentSummaryHost;
    [NotNull]
    private readonly IEnumerable<DocumentSummaryPresentationFactory> myFactories;
    [NotNull]
    private readonly ISettingsStore mySettingsStore;
    [NotNull]
    private readonly IShellLocks myShellLocks;
    [NotNull]
    private readonly ITextControlHost myTextControlHost;
    [NotNull]
    private readonly Dictionary<TextControlId, DocumentSummaryPresenter> myPresenters = new Dictionary<TextControlId, DocumentSummaryPresenter>();

    public RiderDocumentSummaryHostManager(Lifetime lifetime, [NotNull] IEnumerable<DocumentSummaryPresentationFactory> factories, [NotNull] IActiveWorkspaceTracker activeWorkspaceTracker, [NotNull] SolutionModel solutionModel, [NotNull] ISettingsStore settingsStore, [NotNull] IShellLocks shellLocks, [NotNull] ITextControlHost textControlHost, [NotNull] IDotCoverStatistics statistics)
    {
      myFactories = factories.AssertNotNull("factories");
      mySettingsStore = settingsStore.AssertNotNull("settingsStore");
      myShellLocks = shellLocks.AssertNotNull("shellLocks");
      myTextControlHost = textControlHost.AssertNotNull("textControlHost");

      var dotCoverModel = solutionModel.GetCurrentSolution().GetDotCoverModel();
      myDocumentSummaryHost = dotCoverModel.DocumentSummaryHost;

      // A live binding, so the property follows changes to the setting for the component's whole
      // lifetime.
      var showIndicatorProperty = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide)
        .GetValueProperty(lifetime, (EditorSettingsKey key) => key.ShowDocumentCoverageIndicator);

      // We have property mapping here because showIndicatorProperty cannot be changed locally at frontend.
      new RdFreeThreadedBinder(lifetime, shellLocks, "RiderDocumentSummaryHostManager.Binder")
        .FlowInto(showIndicatorProperty, myDocumentSummaryHost.IsEnabled, "RiderDocumentSummaryHostManager.IsEnabled");

      // HandleActiveWorkspace gets a lifetime that lasts while a workspace is active. When it
      // ends, every per-editor subscription made inside it ends too.
      activeWorkspaceTracker.ActiveWorkspace.MakeFlag_NotNull().WhenTrue(lifetime, HandleActiveWorkspace);

      // The Engaged value is ignored; each signal reports the document summary feature as used.
      myDocumentSummaryHost.Engaged.Advise(lifetime, _ => statistics.DotCoverEngaged(StatsFeature.DocumentSummary));
    }

    [CanBeNull]
    public DocumentSummaryPresenter GetIndicator(TextControlId textControlId)
    {
      // Returns null if no presenter exists for the id, for example before any workspace is active
      // or after the editor's lifetime has ended.
      return myPresenters.GetValueOrDefault(textControlId);
    }

    private void HandleActiveWorkspace(Lifetime workspaceLifetime)
    {
      // The callback runs for each host text control and gets that control's own lifetime and id.
      myTextControlHost.ViewHostTextControls(
        workspaceLifetime,
        (textControlLifetime, textControlId, textControl) =>
        {
          var presenter = new DocumentSummaryPresenter(
            textControlLifetime, textControl, myFactories, mySettingsStore, myShellLocks);

          // Tying the entry to textControlLifetime keeps the dictionary from holding presenters of
          // closed editors.
          myPresenters.Add(textControlLifetime, textControlId, presenter);

          // Only non-null new presentations are sent. Each one is converted with ToRd and
          // overwrites the editor's previous indicator.
          presenter.Presentation.Change.Advise_NewNotNull(
            textControlLifetime,
            x => myDocumentSummaryHost.Indicators[textControlId] = x.New.ToRd());

          // Removing the entry on termination keeps the map, which DocumentSummaryActionHelper's
          // callers look up by id, from holding indicators for closed editors.
          textControlLifetime.OnTermination(
            () => myDocumentSummaryHost.Indicators.Remove(textControlId));
        });
    }
  }
}
