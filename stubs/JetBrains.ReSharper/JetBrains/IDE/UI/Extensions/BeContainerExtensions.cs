// Stands in for the IDE's helpers that put controls into containers.
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class BeContainerExtensions
{
  public static BeToolbar InToolbar(this BeControl content, string id) => new(content);
}
