/*
 * Markup extension that lets XAML bind a command to a named remote action. The base ProvideValue
 * reaches GetValue, which wraps the target object and the action string in an
 * ExecuteRiderActionCommand.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using JetBrains.AvaloniaExternal.Host.Actions.Commands;
using JetBrains.Annotations;
using JetBrains.UI.Avalonia.MarkupExtensions;

namespace JetBrains.AvaloniaExternal.Host.Actions.ActionExtensions {
    public class ExecuteRiderActionExtension : MarkupExtensionBase {
        private readonly string myAction;

        public ExecuteRiderActionExtension(string action) {
            myAction = action;
        }

        [UsedImplicitly]
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return base.ProvideValue(serviceProvider);
        }

        protected override object? GetValue(AvaloniaObject targetObject, Type? targetPropertyType,
                                            IDictionary<object, object?> affectingValues) {
            // Each target gets a new command, so each command holds its own control.
            return new ExecuteRiderActionCommand(targetObject, myAction);
        }
    }
}
