/*
 * Registers a single bubbling routed event, DeferredFocus, that carries plain RoutedEventArgs.
 */
using Avalonia.Interactivity;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface
{
  public class Events
  {
    public static readonly RoutedEvent<RoutedEventArgs> DeferredFocusEvent = RoutedEvent.Register<RoutedEventArgs>(
      "DeferredFocus",
      RoutingStrategies.Bubble,
      typeof(Events));
  }
}
