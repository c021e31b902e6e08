// Stands in for the IDE's factory of control margins.
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class BeMargins
{
  public static BeMargin CheckBoxMargin { get; } = Create(4, 0, 4, 0);

  public static BeMargin Create(int left, int top, int right, int bottom) => new(new BeUnit(left), new BeUnit(top), new BeUnit(right), new BeUnit(bottom));

  // A margin of the size on the sides its kind names: left and right for a horizontal one.
  public static BeMargin Create((BeMarginType Type, int Size) margin) =>
    margin.Type == BeMarginType.Horizontal ? Create(margin.Size, 0, margin.Size, 0) : Create(margin.Size, margin.Size, margin.Size, margin.Size);

  public static BeMargin Create((BeMarginType Type, int Size) left, (BeMarginType Type, int Size) top, (BeMarginType Type, int Size) right,
    (BeMarginType Type, int Size) bottom) => Create(left.Size, top.Size, right.Size, bottom.Size);

  public static BeMargin Create(BeMarginType type, MarginSize marginLeft = MarginSize.Small, MarginSize marginTop = MarginSize.Small,
    MarginSize marginRight = MarginSize.Small, MarginSize marginBottom = MarginSize.Small) =>
    new(new BeUnit((int) marginLeft), new BeUnit((int) marginTop), new BeUnit((int) marginRight), new BeUnit((int) marginBottom));
}
