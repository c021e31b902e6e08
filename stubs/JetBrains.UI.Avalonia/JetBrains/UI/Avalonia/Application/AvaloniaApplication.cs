// Stands in for the UI framework's application: an Avalonia application that hands out the services registered with the Avalonia locator.
using Avalonia;

namespace JetBrains.UI.Avalonia.Application
{
  public class AvaloniaApplication : global::Avalonia.Application
  {
    private System.Func<System.Type, object>? myServiceResolver;

    /// <summary>A service the resolver builds, else one registered with the Avalonia locator.</summary>
    public T GetService<T>() => myServiceResolver is { } resolve ? (T) resolve(typeof(T)) : AvaloniaLocator.Current.GetService<T>();

    public void SetServiceResolver(System.Func<System.Type, object> resolver) => myServiceResolver = resolver;
  }
}
