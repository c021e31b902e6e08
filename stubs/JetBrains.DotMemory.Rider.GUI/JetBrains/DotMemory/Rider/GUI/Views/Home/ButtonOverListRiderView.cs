// Stands in for the memory profiler's GUI library: a home tool window in the IDE, a list with a command button above it.
using System;
using System.Collections;
using Avalonia.Controls;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.Lifetimes;

namespace JetBrains.DotMemory.Rider.GUI.Views.Home
{
  /// <summary>An IDE tool window of the home: a list, and above it a button that runs the view model's command.</summary>
  public abstract class ButtonOverListRiderView : MainToolWindowControl
  {
    protected ButtonOverListRiderView(string title, Lifetime lifetime, string button, Action command, IEnumerable items) : base(title, null, lifetime)
    {
      var commandButton = new Button { Content = button, Command = new ActionCommand(command) };
      DockPanel.SetDock(commandButton, Dock.Top);
      Content = new DockPanel { Children = { commandButton, new ListBox { ItemsSource = items } } };
    }
  }
}
