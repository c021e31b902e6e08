/*
 * Answers tooltip requests from the frontend. For each markup adapter it binds the GetTooltip call
 * of the tooltip provider extension to a synchronous handler. The handler looks up the highlighter
 * by id and turns its trigger-point tooltip into HTML.
 */
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Daemon;
using JetBrains.Rider.Backend.Features.Daemon;
using JetBrains.Rider.Model;
using JetBrains.Rd.Tasks;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.RichText;
using JetBrains.Util;


namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.LineMarkers
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class RiderCoverageLineMarkerTooltipProvider
  {
    private static readonly Key<TooltipProviderModel> ourMarkupExtensionKey =
      new Key<TooltipProviderModel>("DOT_COVER_TOOLTIP_PROVIDER_KEY");

    public RiderCoverageLineMarkerTooltipProvider(Lifetime lifetime, RiderMarkupHost riderMarkupHost, ILogger logger)
    {
      riderMarkupHost.MarkupAdapters.View(lifetime, (lt, adapter) =>
      {
        var model = adapter.GetExtension(ourMarkupExtensionKey);

        if (model == null)
        {
          // Unlike the action handler, which skips such adapters silently, this logs a missing
          // extension as an error.
          logger.Error($"Markup model extension {ourMarkupExtensionKey} wasn't found");
          return;
        }

        // Serves any highlighter on the adapter, not only coverage ones; an unknown id stops the
        // whole chain, so the model gets null HTML.
        model.GetTooltip.SetSync((_, id) =>
          new HtmlStringTooltipModel(adapter.GetHighlighter(id)?.TryGetTooltip(HighlighterTooltipKind.TRIGGER_POINT)
            .ToHtml()));
      });
    }
  }
}
