// Stands in for the UI framework's application: an Avalonia application that hands out the services registered with the Avalonia locator.
using Avalonia;

namespace JetBrains.UI.Avalonia.Application
{
  public class AvaloniaApplication : global::Avalonia.Application
  {
    public T GetService<T>() => AvaloniaLocator.Current.GetService<T>();
  }
}
