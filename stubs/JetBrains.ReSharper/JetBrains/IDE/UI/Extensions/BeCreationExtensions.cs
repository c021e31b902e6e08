// Stands in for the IDE's factory of simple UI model controls.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static partial class BeCreationExtensions
{
  public static BeLabel GetBeLabel(string text) => new(text);

  public static BeLabel GetBeLabel(string text, BeIcon? icon, bool isWrap) => new(text);

  // The frontend here shows the text only.
  public static BeLabel GetBeLabel(string text, BeIcon icon) => new(text);

  public static BeSpinner GetBeSpinner(IProperty<int> value, Lifetime lifetime, int min, int max, int step) => new(value, min, max, step);
}
