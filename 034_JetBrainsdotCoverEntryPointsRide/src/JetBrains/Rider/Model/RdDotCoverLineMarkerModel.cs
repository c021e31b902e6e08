// The frontend's model of a coverage line marker: the highlighter with the marker's shape and fading.
namespace JetBrains.Rider.Model
{
  public class RdDotCoverLineMarkerModel : HighlighterModel
  {
    public RdDotCoverLineMarkerModel(RdDotCoverLineMarkerShape shape, bool faded, int layer, bool isExactRange, AbstractDocumentVersion documentVersion,
      bool isGreedyToLeft, bool isGreedyToRight, bool isThinErrorStripeMark, string textToHighlight, TextAttributesKeyModel textAttributesKey, long id,
      HighlighterPropertiesModel properties, int start, int end)
      : base(layer, isExactRange, documentVersion, isGreedyToLeft, isGreedyToRight, isThinErrorStripeMark, textToHighlight, textAttributesKey, id, properties, start, end)
    {
      Shape = shape;
      Faded = faded;
    }

    public RdDotCoverLineMarkerShape Shape { get; }

    public bool Faded { get; }
  }
}
