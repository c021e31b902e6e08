/*
 * A background coverage highlighter whose document, range and validity all come from a range
 * marker, so it follows edits to the document and stops being valid when the marker does. Its look
 * comes from an attribute id looked up in the attribute registry on each read, and its layer is
 * set by the caller. It offers no tooltip, gutter mark, adornment or error stripe entry.
 */
using JetBrains.DocumentModel;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.TextControl.DocumentMarkup.Adornments;
using JetBrains.UI.RichText;
using JetBrains.Util;


namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.Background
{
  internal class RiderCoverageBackgroundHighlighter : IHighlighter
  {
    /// <summary>
    /// One key shared by all instances, taken from the class name.
    /// </summary>
    private const string HighlighterKey = nameof(RiderCoverageBackgroundHighlighter);

    private readonly IHighlightingAttributeRegistry myHighlightingAttributeRegistry;
    private readonly IRangeMarker myRangeMarker;

    public RiderCoverageBackgroundHighlighter
    (
        IHighlightingAttributeRegistry highlightingAttributeRegistry,
        IRangeMarker rangeMarker
    )
    {
      myHighlightingAttributeRegistry = highlightingAttributeRegistry;
      myRangeMarker = rangeMarker;
    }

    public IDocument Document => myRangeMarker.Document;
    public TextRange Range => myRangeMarker.DocumentRange.TextRange;
    public DocumentRange DocumentRange => myRangeMarker.DocumentRange;

    public string AttributeId { get; set; }

    public HighlighterLayer? Layer { get; set; }

    /// <summary>
    /// Valid while the range marker is valid.
    /// </summary>
    public bool IsValid => myRangeMarker.IsValid;

    /// <summary>
    /// Looked up on every access, so a change to AttributeId applies at once; a null id gives the
    /// undefined attributes.
    /// </summary>
    public HighlighterAttributes Attributes => AttributeId != null
      ? myHighlightingAttributeRegistry.GetAttributes(AttributeId)
      : HighlighterAttributes.UNDEFINED;

    public string Key => HighlighterKey;

    public AreaType AreaType => AreaType.ALL;
    public ErrorStripeAttributes ErrorStripeAttributes => ErrorStripeAttributes.DoNotShow;

    /// <summary>
    /// Never offers a tooltip, which matches HasTooltip returning false.
    /// </summary>
    RichTextBlock IHighlighter.TryGetTooltip(HighlighterTooltipKind where)
    {
      return null;
    }

    bool IHighlighter.HasTooltip(HighlighterTooltipKind where) => false;
    public object UserData { get; set; }
    IGutterMarkType IHighlighter.GutterMarkType => null;
    public IAdornmentDataModel AdornmentDataModel => null;

    public override string ToString()
    {
      return $"[{nameof(Range)}={Range}, {nameof(AttributeId)}={AttributeId}, {nameof(Layer)}={Layer}]";
    }
  }
}
