// Stands in for the UI framework's command that runs a platform action on a control: this process has no action system, so it never can run.
using System;
using System.Windows.Input;
using Avalonia.Controls;

namespace JetBrains.UI.Avalonia.Actions.Commands
{
  public sealed class ExecuteActionCommand : ICommand
  {
    public ExecuteActionCommand(Control control, PlatformActionId actionId)
    {
      Control = control;
      ActionId = actionId;
    }

    public Control Control { get; }

    public PlatformActionId ActionId { get; }

    public bool CanExecute(object parameter) => false;

    public void Execute(object parameter)
    {
    }

    public event EventHandler CanExecuteChanged { add { } remove { } }
  }
}
