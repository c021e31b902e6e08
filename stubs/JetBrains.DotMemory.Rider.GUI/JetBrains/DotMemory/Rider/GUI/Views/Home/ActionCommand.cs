// Stands in for the memory profiler's GUI library: the command of a home view's button.
using System;
using System.Windows.Input;

namespace JetBrains.DotMemory.Rider.GUI.Views.Home
{
  internal sealed class ActionCommand(Action action) : ICommand
  {
    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => action();

    public event EventHandler CanExecuteChanged { add { } remove { } }
  }
}
