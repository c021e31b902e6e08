// Stands in for the IDE's protocol model of a highlighter the frontend draws.

namespace JetBrains.Rider.Model;

public class HighlighterModel
{
  public HighlighterModel(int layer, bool isExactRange, AbstractDocumentVersion documentVersion, bool isGreedyToLeft, bool isGreedyToRight,
    bool isThinErrorStripeMark, string? textToHighlight, TextAttributesKeyModel textAttributesKey, long id, HighlighterPropertiesModel? properties,
    int start, int end)
  {
    Layer = layer;
    IsExactRange = isExactRange;
    DocumentVersion = documentVersion;
    IsGreedyToLeft = isGreedyToLeft;
    IsGreedyToRight = isGreedyToRight;
    IsThinErrorStripeMark = isThinErrorStripeMark;
    TextToHighlight = textToHighlight;
    TextAttributesKey = textAttributesKey;
    Id = id;
    Properties = properties;
    Start = start;
    End = end;
  }

  public int Layer { get; }
  public bool IsExactRange { get; }
  public AbstractDocumentVersion DocumentVersion { get; }
  public bool IsGreedyToLeft { get; }
  public bool IsGreedyToRight { get; }
  public bool IsThinErrorStripeMark { get; }
  public string? TextToHighlight { get; }
  public TextAttributesKeyModel TextAttributesKey { get; }
  public long Id { get; }
  public HighlighterPropertiesModel? Properties { get; }
  public int Start { get; }
  public int End { get; }
}
