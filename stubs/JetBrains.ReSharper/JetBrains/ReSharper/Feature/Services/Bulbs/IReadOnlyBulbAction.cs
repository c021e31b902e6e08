// Stands in for the IDE's bulb action that changes no code, so it runs in read-only files too.

namespace JetBrains.ReSharper.Feature.Services.Bulbs;

public interface IReadOnlyBulbAction
{
  bool IsReadOnly { get; }
}
