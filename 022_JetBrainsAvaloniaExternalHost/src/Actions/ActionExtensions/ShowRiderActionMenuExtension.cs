/*
 * Markup extension that binds a command which shows a context menu built from an action type. The
 * base ProvideValue reaches GetValue, which wraps the target object and that Type in a
 * ShowRiderActionMenuCommand.
 */
using Avalonia;
using JetBrains.AvaloniaExternal.Host.Actions.Commands;
using JetBrains.Annotations;
using JetBrains.UI.Avalonia.MarkupExtensions;
using System;
using System.Collections.Generic;

namespace JetBrains.AvaloniaExternal.Host.Actions.ActionExtensions {
    public class ShowRiderActionMenuExtension : MarkupExtensionBase {
        private readonly Type myAction;

        public ShowRiderActionMenuExtension(Type action) {
            myAction = action;
        }

        [UsedImplicitly]
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return base.ProvideValue(serviceProvider);
        }

        protected override object? GetValue(AvaloniaObject targetObject, Type? targetPropertyType,
                                            IDictionary<object, object?> affectingValues) {
            // Each target gets a new command, so each command holds its own control.
            return new ShowRiderActionMenuCommand(targetObject, myAction);
        }
    }
}
