/*
 * Reaches MAUI's XamlLoader by reflection. The type is looked up by name in the assembly that
 * holds XamlFilePathAttribute, and each call resolves the type and method again. A missing type or
 * method throws an Exception naming it.
 */
using System;
using System.Reflection;
using Application = Microsoft.Maui.Controls.Application;

namespace JetBrains.HotReloadAgent.Maui
{
  /// <summary>
  /// Wrapper to Microsoft.Maui.Controls.Xaml.XamlLoader that is internal
  /// </summary>
  public static class XamlLoaderWrapper
  {
    private const string TypeName = "Microsoft.Maui.Controls.Xaml.XamlLoader";
    
    public static Microsoft.Maui.Controls.Internals.IResourceDictionary? LoadResources(string xaml, Application app)
    {
      var type = GetXamlLoaderType();
      var loadResources = type.GetMethod("LoadResources");
      if (loadResources == null)
        throw new Exception($"Unable to find method 'LoadResources' in the type '{TypeName}'");
      // The result is cast to IResourceDictionary and becomes null if the returned object is of
      // any other type.
      var resource = loadResources.Invoke(null, new object[] { xaml, app });
      return resource as Microsoft.Maui.Controls.Internals.IResourceDictionary;
    }
    
    public static void Load(object view, string xaml)
    {
      var type = GetXamlLoaderType();
      // Asking for the (object, string) signature selects one Load overload; a lookup by name
      // alone would throw AmbiguousMatchException if several overloads exist.
      var loadResources = type.GetMethod("Load", new Type[] { typeof(object), typeof(string) });
      if (loadResources == null)
        throw new Exception($"Unable to find method 'Load' in the type '{TypeName}'");
      loadResources.Invoke(null, new object[] { view, xaml });
    }

    private static Type GetXamlLoaderType()
    {
      var assembly = typeof(Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute).Assembly;
      var type = assembly.GetType(TypeName);
      if (type == null)
        throw new Exception($"Unable to find type '{TypeName}' in the assembly '{assembly.FullName}'");
      return type;
    }
  }
}
