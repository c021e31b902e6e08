/*
 * Turns coverage line marker highlighters into Rd line marker models for the frontend. Accept
 * picks out the highlighters this creator handles. CreateModel resolves the attribute id through
 * the highlighter registry and copies the shape, fade flag and offsets into the model.
 */
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Daemon;
using JetBrains.RdBackend.Common.Features.Daemon.Registration;
using JetBrains.Rider.Model;
using JetBrains.TextControl.DocumentMarkup;
using System;


namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.LineMarkers
{
  [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
  internal class RiderCoverageLineMarkerModelCreator : IRiderHighlighterModelCreator
  {
    private readonly IRiderHighlighterRegistry myRiderHighlighterRegistry;

    public RiderCoverageLineMarkerModelCreator(IRiderHighlighterRegistry riderHighlighterRegistry)
    {
      myRiderHighlighterRegistry = riderHighlighterRegistry;
    }

    public bool Accept(IHighlighter highlighter)
    {
      return highlighter is RiderCoverageLineMarkerHighlighter;
    }

    /// <summary>
    /// Set one above the standard line marker creator priority.
    /// </summary>
    public int Priority => HighlighterModelCreatorPriorities.LINE_MARKERS + 1;

    public HighlighterModel CreateModel(long id, AbstractDocumentVersion documentVersion, IHighlighter highlighter,
      int shift)
    {
      // Reached only with a highlighter that Accept approved, so any other type is treated as an
      // error.
      if (!(highlighter is RiderCoverageLineMarkerHighlighter h))
      {
        throw new ApplicationException("Incorrect highlighter type");
      }

      // A non-zero shift gives no model; only unshifted highlighters are sent.
      if (shift != 0) return null;

      var highlighterAttributeId = h.AttributeId;
      var textAttributesKeyModel = myRiderHighlighterRegistry.GetTextAttributesKeyModel(highlighterAttributeId);
      var propertiesOrDefault = myRiderHighlighterRegistry.GetPropertiesOrDefault(highlighterAttributeId);

      // An attribute id the registry does not know gives no model, so nothing is sent for this
      // marker.
      if (textAttributesKeyModel == null)
        return null;

      return new RdDotCoverLineMarkerModel(h.LineMarkerShape, h.Faded, 0, true, documentVersion, false, false,
        false, null, textAttributesKeyModel, id, propertiesOrDefault, h.Range.StartOffset, h.Range.EndOffset);
    }
  }
}
