/*
 * A gutter line marker highlighter for coverage. Like the background highlighter, it takes
 * document, range and validity from a range marker and its attributes from the registry by
 * attribute id. It also carries the marker shape, a faded flag, a tooltip and the statement
 * coverage details. The model creator reads the shape, fade flag and range to build the Rd model,
 * the tooltip provider serves RichTextToolTip, and the action handler reads
 * StatementsCoverageDetails when the marker is clicked.
 */
using JetBrains.DocumentModel;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.Rider.Model;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.TextControl.DocumentMarkup.Adornments;
using JetBrains.UI.RichText;
using JetBrains.Util;
using System.Collections.Generic;


namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.LineMarkers
{
  internal class RiderCoverageLineMarkerHighlighter : IHighlighter
  {
    private const string HighlighterKey = nameof(RiderCoverageLineMarkerHighlighter);

    private readonly IHighlightingAttributeRegistry myHighlightingAttributeRegistry;
    private readonly IRangeMarker myRangeMarker;

    public RiderCoverageLineMarkerHighlighter
    (
        IHighlightingAttributeRegistry highlightingAttributeRegistry,
        IRangeMarker rangeMarker
    )
    {
      myHighlightingAttributeRegistry = highlightingAttributeRegistry;
      myRangeMarker = rangeMarker;
    }

    public RichTextBlock RichTextToolTip { get; set; }
    public RdDotCoverLineMarkerShape LineMarkerShape { get; set; }
    public bool Faded { get; set; }
    /// <summary>
    /// Filtered for unit test details when the marker is clicked, to build the covering tests
    /// popup.
    /// </summary>
    public IEnumerable<ICoverageDetails> StatementsCoverageDetails { get; set; }

    public IDocument Document => myRangeMarker.Document;
    public TextRange Range => myRangeMarker.DocumentRange.TextRange;
    public DocumentRange DocumentRange => myRangeMarker.DocumentRange;

    public string AttributeId { get; set; }

    /// <summary>
    /// Valid while the range marker is valid.
    /// </summary>
    public bool IsValid => myRangeMarker.IsValid;

    /// <summary>
    /// Looked up on every access; a null id gives the undefined attributes.
    /// </summary>
    public HighlighterAttributes Attributes => AttributeId != null
      ? myHighlightingAttributeRegistry.GetAttributes(AttributeId)
      : HighlighterAttributes.UNDEFINED;

    public string Key => HighlighterKey;
    /// <summary>
    /// Fixed at the caret layer, unlike the background highlighter, whose layer is settable.
    /// </summary>
    public HighlighterLayer? Layer => HighlighterLayer.CARET;
    public AreaType AreaType => AreaType.ALL;
    public ErrorStripeAttributes ErrorStripeAttributes => ErrorStripeAttributes.DoNotShow;

    RichTextBlock IHighlighter.TryGetTooltip(HighlighterTooltipKind where)
    {
      // The same tooltip is returned for every tooltip kind.
      return RichTextToolTip;
    }

    /// <summary>
    /// Always reports a tooltip, even while RichTextToolTip is null.
    /// </summary>
    bool IHighlighter.HasTooltip(HighlighterTooltipKind where) => true;
    public object UserData { get; set; }
    IGutterMarkType IHighlighter.GutterMarkType => null;
    public IAdornmentDataModel AdornmentDataModel => null;

    public override string ToString()
    {
      return $"[{nameof(Range)}={Range}, {nameof(AttributeId)}={AttributeId}, {nameof(Faded)}={Faded}]";
    }
  }
}
