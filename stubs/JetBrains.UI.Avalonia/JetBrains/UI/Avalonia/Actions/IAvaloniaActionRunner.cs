// Stands in for the UI framework's runner of platform actions.
namespace JetBrains.UI.Avalonia.Actions
{
  public interface IAvaloniaActionRunner
  {
  }
}
