/*
 * Solution component that supplies the two dotCover pencil filters, one for line markers and one
 * for backgrounds. Both filters share one availability property, which is true while an active
 * workspace exists. Both also share one grouping event, whose handler runs the license check. The
 * license host is taken from the current solution's dotCover model once, in the constructor.
 */
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Workspace;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.ReSharper.Feature.Services.Pencils.Filters;
using JetBrains.Threading;
using JetBrains.Util.Collections;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.Pencils
{
  [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
  internal class DotCoverPencilsFilterProvider : IPencilsFiltersProvider
  {
    private readonly IActiveWorkspaceTracker myActiveWorkspaceTracker;
    private readonly RdDotCoverLicenseHost myRdDotCoverLicenseHost;
    private readonly ISettingsStore mySettingsStore;
    private readonly IThreading myThreading;

    public DotCoverPencilsFilterProvider(IActiveWorkspaceTracker activeWorkspaceTracker, ISettingsStore settingsStore, SolutionModel solutionModel, IThreading threading)
    {
      myActiveWorkspaceTracker = activeWorkspaceTracker;
      mySettingsStore = settingsStore;
      myThreading = threading;
      myRdDotCoverLicenseHost = solutionModel.GetCurrentSolution().GetDotCoverModel().LicenseHost;
    }

    public IEnumerable<IPencilsFilter> GetFilters(Lifetime lifetime, ISolution solution, ISettingsStore store)
    {
      // The property is true while the tracker's ActiveWorkspace is non-null and stays bound for
      // the given lifetime.
      IProperty<bool> isAvailable = PropertyBinding.CreateIsNotNull<IWorkspace>(myActiveWorkspaceTracker.ActiveWorkspace, lifetime);
      // Fires of the event's Incoming signal are grouped with a one-second delay before
      // CheckLicense runs, so toggling several filters quickly does not start a check for each
      // toggle.
      GroupingEvent groupingEvent = myThreading.GroupingEvents.CreateEvent(lifetime, nameof(DotCoverPencilsFilterProvider) + "." + nameof(RdDotCoverLicenseHost.CheckLicense), 1.Second(), Rgc.Invisible, myRdDotCoverLicenseHost.CheckLicense);
      // Both filters receive the same isAvailable and groupingEvent.Incoming, so enabling either
      // one triggers the same grouped license check.
      return new IPencilsFilter[]
      {
        new DotCoverLineMarkersPencilsFilter(lifetime, isAvailable, mySettingsStore, groupingEvent.Incoming),
        new DotCoverBackgroundsPencilsFilter(lifetime, isAvailable, mySettingsStore, groupingEvent.Incoming)
      };
    }
  }
}
