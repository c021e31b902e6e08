// Stands in for the memory profiler GUI's event a view raises to close the window it is in.
using System;
using Avalonia.Interactivity;

namespace JetBrains.dotMemory.Avalonia.GUI.Common.Events;

public class WindowCloseRequestedRoutedEventArgs : RoutedEventArgs
{
  public static readonly RoutedEvent<WindowCloseRequestedRoutedEventArgs> Event =
    RoutedEvent.Register<Interactive, WindowCloseRequestedRoutedEventArgs>("WindowCloseRequested", RoutingStrategies.Bubble);

  public WindowCloseRequestedRoutedEventArgs() : base(Event)
  {
  }

  /// <summary>Handles the event raised by any control; disposing the result removes the handler.</summary>
  public static IDisposable AddHandler(EventHandler<WindowCloseRequestedRoutedEventArgs> handler) =>
    Event.AddClassHandler(typeof(Interactive), (sender, args) => handler(sender, (WindowCloseRequestedRoutedEventArgs)args));
}
