// Stands in for the UI framework's action id.
namespace JetBrains.UI.Avalonia.Actions
{
  public sealed record PlatformActionId(string Id);
}
