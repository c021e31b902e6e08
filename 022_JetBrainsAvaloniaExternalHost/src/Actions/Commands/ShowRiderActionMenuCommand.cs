/*
 * Builds and sends a remote context menu whose items are the parameter types of the single public
 * constructor of a given action type. Execute keeps a parameter type only if it is not an
 * IExecutableAction or its Update returns true. Each kept type becomes a menu item with localized
 * text and, when both themes have SVG data, a light and dark icon. After focus moves to the
 * control, the group is sent as a "ContextMenu" action to the hosting RiderControlRoot.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Styling;
using Avalonia.VisualTree;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.AvaloniaExternal.Host.RemoteSurface;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.Icons;
using JetBrains.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace JetBrains.AvaloniaExternal.Host.Actions.Commands {
    public class ShowRiderActionMenuCommand : ICommand {
        /// <summary>
        /// Prefixed to each type name to form a menu item id, e.g. a type named RefreshAction gets
        /// "__CtxMenu__RefreshAction".
        /// </summary>
        public  const  string      CustomMenuItemPrefix = "__CtxMenu__";
        /// <summary>
        /// Counter shared by every Execute on this instance. Interlocked.Increment gives each icon
        /// a distinct id starting at 1.
        /// </summary>
        private long               mySvgIdentity;
        private readonly Type      myAction;
        public           Control   Control { get; }

        public ShowRiderActionMenuCommand(AvaloniaObject control, Type action) {
            myAction = action;
            Control  = control as Control;
        }

        public bool CanExecute(object parameter) {
            return true;
        }

        public void Execute(object parameter) {
            
            if ((Control?.GetVisualRoot() as RiderControlRoot) is not {} riderControlRoot) {
                return;
            }

            var builder = RiderActionBuilder.CreateForAction("ContextMenu");

            // Single throws unless the type has exactly one public instance constructor, and
            // Activator needs a parameterless constructor on every parameter type. A type that is
            // not an IExecutableAction is kept because the null result falls back to true; Update
            // is called with null arguments.
            var actions = myAction.GetConstructors(BindingFlags.Public|BindingFlags.Instance).Single()
                                              .GetParameters().Select(x => x.ParameterType).Where(x =>
                                                  (Activator.CreateInstance(x) as IExecutableAction)?.Update(null, null, null) ?? true).ToArray();
            
            // With no action left, nothing is sent and focus is left unchanged.
            if (actions.Any() == false) {
                return;
            }
            
            BaseActionDef mainMenu = new GroupRiderActionDef(myAction.Name, actions.Select(x => new SingleRiderActionDef(GetActionName(x), CustomMenuItemPrefix+ x.Name, null, GetSvgIconModel(x))).ToArray());

            builder.WithContextMenuValue("ContextMenu", mainMenu);

            (AvaloniaLocator.Current.GetService<IFocusManager>() as FocusManager)?.Focus(Control);
            riderControlRoot.InvokeRemoteAction(builder.Build());
            return;

            IconModel GetSvgIconModel(Type action)
            {
                // The lookup key is the type name with "Action" trimmed from its end, asked once
                // per theme.
                var lightData = riderControlRoot.GetRawSvgData($"{action.Name.TrimFromEnd("Action")}", ThemeVariant.Light);
                var darkData = riderControlRoot.GetRawSvgData($"{action.Name.TrimFromEnd("Action")}", ThemeVariant.Dark);
                // An item needs both variants, so missing data for either theme gives it a null
                // icon.
                if (lightData == null || darkData == null)
                {
                    return null;
                }

                var svgIdentity = Interlocked.Increment(ref mySvgIdentity);

                var svgId = new ImageIconModelId(svgIdentity, $"{action.Name}.svg", null, null);
                
                // The light file comes first and the dark one takes a "_dark.svg" name. Both share
                // the id used for svgId.
                var iconSources = new ImageIconSources(svgIdentity, $"{action.Name}.svg",  new List<IconSource>
                    (2) {
                        new ($"{action.Name}.svg", lightData),
                        new ($"{action.Name}_dark.svg", darkData)
                    },
                    0);
                var iconModel = new ImageIconModel(svgId, 16, 16, iconSources);
                return iconModel;
            }

            // Requires the type to carry ActionAttribute whose ResourceType has a public static
            // ResourceManager property. That property is read with a null target and cast to
            // JetResourceManager, and the text is then looked up by TextResourceName.
            string GetActionName(Type x) {
                ActionAttribute? attr                  = x.GetCustomAttribute<ActionAttribute>();
                Type?            resourceType          = attr.ResourceType;
                PropertyInfo     resourceManagerFactory= resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public);
                var              resourceManager       = (JetBrains.Application.I18n.JetResourceManager) resourceManagerFactory.GetValue(null);
                var              actionTextFromResource= resourceManager.GetString(attr.TextResourceName);
                return actionTextFromResource;
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
