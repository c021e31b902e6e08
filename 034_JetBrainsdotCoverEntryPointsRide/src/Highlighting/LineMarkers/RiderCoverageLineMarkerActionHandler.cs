/*
 * Handles clicks on dotCover line markers. For each markup model adapter it subscribes to the
 * popup request of the line marker extension model, finds the clicked highlighter and opens a
 * popup of the tests covering its statements. Each subscription lives as long as its adapter, and
 * each handled request is recorded as popup usage in statistics.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CoveringTestsPopup;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Daemon;
using JetBrains.Rider.Backend.Features.Daemon;
using JetBrains.Rider.Model;
using JetBrains.Util;
using System.Linq;


namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.LineMarkers
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class RiderCoverageLineMarkerActionHandler
  {
    private readonly IRiderCoveringTestsPopupsHost myPopupsHost;
    private readonly IDotCoverStatistics myStatistics;

    private static readonly Key<RdDotCoverLineMarkerActionHandlerModel> ourMarkupExtensionKey
      = new Key<RdDotCoverLineMarkerActionHandlerModel>("DOT_COVER_LINE_MARKER_ACTION_HANDLER_KEY");

    public RiderCoverageLineMarkerActionHandler
    (
        Lifetime lifetime,
      RiderMarkupHost riderMarkupHost, IRiderCoveringTestsPopupsHost popupsHost,
        IDotCoverStatistics statistics
    )
    {
      myPopupsHost = popupsHost;
      myStatistics = statistics;
      // View calls InitMarkupExtension for every adapter present now or added later, with a
      // lifetime that ends when that adapter goes away.
      riderMarkupHost.MarkupAdapters.View(lifetime, InitMarkupExtension);
    }

    private void InitMarkupExtension(Lifetime adapterLifetime, IRiderMarkupModelAdapter adapter)
    {
      var model = adapter.GetExtension(ourMarkupExtensionKey);

      // Adapters without the dotCover extension get no subscription.
      if (model == null)
        return;

      model.ShowCoveringTestsPopup.Advise(adapterLifetime,
        args =>
        {
          // Requests for other highlighter types or unknown ids are ignored.
          if (!(adapter.GetHighlighter(args.HighlighterId) is RiderCoverageLineMarkerHighlighter highlighter))
            return;

          myStatistics.DotCoverEngaged(Model.Interface.Statistics.StatsFeature.Popups);

          // Only details that carry unit test data give a getter; when none do, no popup opens,
          // though usage was already counted above.
          var testsGetters = highlighter.StatementsCoverageDetails.OfType<IUnitTestsCoverageDetails>().Select(cd => new TestsGetter(cd.GetCoveringTests)).ToArray();
          if (testsGetters.Length > 0)
            myPopupsHost.ShowPopupWithContext(null, args.PopupWindowContext, testsGetters);
        });
    }
  }
}
