/*
 * A command that sends a named remote action to the RiderControlRoot hosting its control. Execute
 * walks from the control to its visual root, moves keyboard focus onto the control, and then
 * invokes the built action on that root.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using JetBrains.AvaloniaExternal.Host.RemoteSurface;
using System;
using System.Windows.Input;

namespace JetBrains.AvaloniaExternal.Host.Actions.Commands {
    public class ExecuteRiderActionCommand : ICommand {
        private readonly string myAction;
        public           Control Control        { get; }

        public ExecuteRiderActionCommand(AvaloniaObject control, string action) {
            myAction = action;
            // A target that is not a Control leaves this null, and Execute then returns without
            // doing anything.
            Control  = control as Control;
        }

        public bool CanExecute(object parameter) {
            return true;
        }

        public void Execute(object parameter) {

            // A control that is not attached under a RiderControlRoot makes the command a silent
            // no-op.
            if ((((Control?.GetVisualRoot() as RiderControlRoot)) is not {} controlRoot)) {
                return;
            }

            var builder = RiderActionBuilder.CreateForAction(myAction);
            (AvaloniaLocator.Current.GetService<IFocusManager>() as FocusManager)?.Focus(Control);
            controlRoot.InvokeRemoteAction(builder.Build());
        }

        public event EventHandler CanExecuteChanged;
    }
}
