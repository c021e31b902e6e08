/*
 * Reloads a running MAUI app's UI from updated XAML content supplied by XamlResourceProvider.
 * Application and ResourceDictionary objects take a special path: it loads their fresh content and
 * then re-initializes every other tracked object. Any other object goes through ReloadView, which
 * re-runs its InitializeComponent methods. Each reload first empties the object's old tree through
 * CleanRootNode, so the loaded XAML starts from no children, resources or names, and afterwards
 * Shell navigation and query attributes are restored. UI changes are posted to the application's
 * dispatcher, and failures inside them are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Rider.Model.HotReloadAgentModel;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using BindableObject = Microsoft.Maui.Controls.BindableObject;
using ResourceDictionary = Microsoft.Maui.Controls.ResourceDictionary;

namespace JetBrains.HotReloadAgent.Maui
{
  public class MauiProvider : HotReloadProviderBase  
  {
    /// <summary>
    /// Only Application and ResourceDictionary are handled here; an object of any other type falls
    /// through and nothing happens.
    /// </summary>
    protected override void ReloadSpecialObject(object obj, JetBrains.HotReloadAgent.Resources.ResourceId id)
    {
      if (obj is Application typedApp)
      {
        ReloadApplication(typedApp);
        return;
      }
      
      if (obj is ResourceDictionary typedResourceDictionary)
      {
        ReloadResourceDictionary(typedResourceDictionary, id);
        return;
      }
    }

    private void ReloadApplication(Application app)
    {
      HotReloadAgent.Log("Reload application...");
      // If no content is found for the application's resource id, resources stays null, and that
      // null is what gets assigned to app.Resources.
      ResourceDictionary? resources = null;
      if (JetBrains.HotReloadAgent.Resources.XamlResourceProvider.TryGetResourceContent(GetResourceId(app), out string content))
      {
        // Parsing runs here on the calling thread; only the assignment below is dispatched.
        resources = XamlLoaderWrapper.LoadResources(content, Application.Current!) as ResourceDictionary;
      }
      
      InvokeOnMainThreadAndWait(() =>
      {
        app.Resources = resources!;
      });

      // Every other tracked view is re-initialized so that it picks up the replaced application
      // resources.
      ReloadAllViews();
    }

    private void ReloadResourceDictionary(ResourceDictionary resourceDictionary, JetBrains.HotReloadAgent.Resources.ResourceId id)
    {
      HotReloadAgent.Log("Reload resource dictionary...");
     
      // Unlike the application path, missing content skips the whole reload, including the view
      // refresh.
      if (!JetBrains.HotReloadAgent.Resources.XamlResourceProvider.TryGetResourceContent(id, out string content))
      {
        HotReloadAgent.Log("There is no content for the resource dictionary, skip reload");
        return;
      }

      InvokeOnMainThreadAndWait(() =>
      {
        CleanRootNode(resourceDictionary, () =>
        {
          XamlLoaderWrapper.Load(resourceDictionary, content);
        });
      });

      ReloadAllViews();
    }

    private void ReloadAllViews()
    {
      foreach (var obj in JetBrains.HotReloadAgent.Resources.XamlResourceProvider.GetTrackedObjects())
      {
        // Application and ResourceDictionary objects have their own reload paths, so only views
        // are re-initialized here.
        if (obj is Application || obj is ResourceDictionary) continue;
        ReloadView(obj);
      }
    }
    
    protected override void ReloadView(object view)
    {
      HotReloadAgent.Log($"Reload view of type '{view.GetType().FullName}'...");
      
      var initMethods = new List<MethodInfo>();
      // Walks from the concrete type up through every base type, collecting the
      // InitializeComponent that GetMethod finds on each; for MyPage : BasePage : ContentPage with
      // a method found on MyPage and BasePage, the list is [MyPage, BasePage].
      for (var type = view.GetType(); type != null; type = type.BaseType)
      {
        var initMethod = type.GetMethod("InitializeComponent", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
        if (initMethod != null)
          initMethods.Add(initMethod);  
      }

      if (initMethods.Count == 0)
      {
        HotReloadAgent.Log("There is no 'InitializeComponent' method in the type, skip reloading");
        return;
      }
      // Reversed so the base-most type runs first: [MyPage, BasePage] becomes [BasePage, MyPage].
      initMethods.Reverse();
      
      if (initMethods.Count > 1)
        HotReloadAgent.Log($"Call 'InitializeComponent' methods in the next types: {initMethods.Select(x => x.DeclaringType?.FullName).Aggregate((x,y) => x + ", " + y)}");
      
      InvokeOnMainThreadAndWait(() =>
      {
        var page = view as Page;
        // SendDisappearing and SendAppearing bracket the rebuild, so the page's lifecycle handlers
        // see it leave and come back.
        page?.SendDisappearing();
        
        CleanRootNode(view, () =>
        {
          foreach (var initMethod in initMethods)
          {
            // Each call is wrapped on its own, so one failing InitializeComponent still lets the
            // rest run; a failure is logged and, if Sender is set, reported as an error message.
            try
            {
              HotReloadAgent.Log($"invoke init for {view.GetType().Name}...");
              initMethod.Invoke(view, null);
            }
            catch (Exception e)
            {
              HotReloadAgent.Log(e);
              Sender?.Message(new RdHotReloadMessage(RdHotReloadMessageLevel.Error, "HotReload was not able to reload page", "See Debug View for details"));
            }
          } 
        });
        
        try
        {
          // Runs after the tree is rebuilt so query-driven state reaches the new content; a
          // failure here is only logged and does not stop SendAppearing.
          ReApplyShellQueryAttributes(view);
        }
        catch (Exception exception)
        {
          HotReloadAgent.Log(exception);
        }
        
        page?.SendAppearing();
      });
    }
    
    private static JetBrains.HotReloadAgent.Resources.ResourceId GetResourceId(object obj)
    {
      var type = obj.GetType();
      // GetPathForType is a non-public static method, so it is reached by reflection; a missing
      // method or a non-string result throws.
      var getPathForType = typeof(Microsoft.Maui.Controls.Xaml.XamlResourceIdAttribute).GetMethod("GetPathForType", BindingFlags.NonPublic | BindingFlags.Static);
      if (getPathForType == null)
        throw new Exception("Unable to find 'GetPathForType' method in the type 'XamlResourceIdAttribute'");
      if (getPathForType.Invoke(null, new object[] { type }) is not string id)
        throw new Exception("Unable to get relative path value [string] from XamlResourceIdAttribute.GetPathForType");
      // The id pairs the assembly's simple name with the resource path returned for the type.
      return new JetBrains.HotReloadAgent.Resources.ResourceId(type.Assembly.GetName().Name, id);
    }

    /// <summary>
    /// Pre-clean, load and post-clean must stay in this order: the Shell's navigation state is
    /// captured before its items are cleared and is restored only after the new XAML has built them
    /// again.
    /// </summary>
    private static void CleanRootNode(object root, Action action)
    {
      PreCleanRootNode(root, out ShellNavigationState? navigationState);
      action();
      PostCleanRootNode(root, navigationState);
    }

    private static void PreCleanRootNode(object root, out ShellNavigationState? navigationState)
    {
      navigationState = null;
      
      // The checks are independent, so one object can match several: a Shell is also a Page, a
      // VisualElement and a BindableObject.
      if (root is Shell shell)
      {
        navigationState = shell.CurrentState;
        shell.Items.Clear();
      }

      if (root is Page page)
      {
        page.MenuBarItems.Clear();
        page.ToolbarItems.Clear();
      }

      if (root is Microsoft.Maui.IContainer container)
      {
        container.Clear();
      }

      if (root is VisualElement element)
      {
        element.Resources = null!;
      }

      if (root is BindableObject bindable)
      {
        // Clearing the name scope lets the reloaded XAML register its names afresh instead of
        // alongside the old ones.
        bindable.ClearValue(Microsoft.Maui.Controls.Internals.NameScope.NameScopeProperty);  
      }
    }

    private static void PostCleanRootNode(object root, ShellNavigationState? navigationState)
    {
      // Nothing is restored when the root is not a Shell or had no current state; any exception
      // from navigating is logged as a warning.
      if (root is Shell shell && navigationState is not null)
      {
        // restore navigation state
        try
        {
          shell.GoToAsync(navigationState)
            .RunSynchronously();
        }
        catch (Exception e)
        {
          HotReloadAgent.LogWarning($"Can not restore navigation state: {e.Message}");
        }
      }
    }

    private static void ReApplyShellQueryAttributes(object view)
    {
      // Only pages are handled; each reflection lookup below that fails logs a warning and returns
      // without touching the page.
      if (view is not Page page)
        return;
      
      // restore query attributes
      var queryAttributesPropertyField = typeof(Microsoft.Maui.Controls.ShellContent).GetField("QueryAttributesProperty", BindingFlags.NonPublic | BindingFlags.Static);
      if (queryAttributesPropertyField == null)
      {
        HotReloadAgent.LogWarning("Unable to find 'QueryAttributesProperty' field in the type 'ShellContent'");
        return;
      }

      if (queryAttributesPropertyField.GetValue(null) is not BindableProperty queryAttributesProperty)
      {
        HotReloadAgent.LogWarning("Unable to get value [BindableProperty] for the 'QueryAttributesProperty'");
        return;
      }

      // A page with no stored query dictionary is left as it is.
      if (page.GetValue(queryAttributesProperty) is not IDictionary<string, string> queryAttributes)
        return;

      var propertyChangedProperty = typeof(BindableProperty).GetProperty("PropertyChanged", BindingFlags.NonPublic | BindingFlags.Instance);
      if (propertyChangedProperty == null)
      {
        HotReloadAgent.LogWarning("Unable to find 'PropertyChanged' property in the type 'BindableProperty'");
        return;
      }

      if (propertyChangedProperty.GetValue(queryAttributesProperty) is not BindableProperty.BindingPropertyChangedDelegate propertyChangedDelegate)
      {
        HotReloadAgent.LogWarning("Unable to get value [BindingPropertyChangedDelegate] for the 'BindableProperty.PropertyChanged'");
        return;
      }

      // Calls the property's change callback with null as the old value and the saved dictionary
      // as the new one, so the page gets its query attributes applied again.
      propertyChangedDelegate(page, null, queryAttributes);
    }

    private static void InvokeOnMainThreadAndWait(Action action)
    {
      // Prefers the platform application and falls back to Application.Current; if no dispatcher
      // is found, the action is dropped after an error is logged.
      var app = Microsoft.Maui.IPlatformApplication.Current?.Application ?? Microsoft.Maui.Controls.Application.Current!;
      var dispatcher = (app as BindableObject)?.Dispatcher;
      if (dispatcher is null)
      {
        HotReloadAgent.LogError($"Can not get dispatcher from application: '{app}'");
        return;
      }

      // The action is queued through Dispatch; any exception it throws is logged here and never
      // reaches the caller.
      dispatcher.Dispatch(() =>
      {
        try
        {
          action();
        }
        catch (Exception e)
        {
          HotReloadAgent.Log(e);
        }
      });
    }
  }
}
