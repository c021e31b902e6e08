// Stands in for the IDE's action offered in the bulb menu of a highlighting.

namespace JetBrains.ReSharper.Feature.Services.Bulbs;

public interface IBulbAction
{
  string Text { get; }
}
