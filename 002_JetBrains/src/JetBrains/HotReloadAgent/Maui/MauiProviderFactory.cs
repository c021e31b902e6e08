/*
 * Builds the MAUI hot reload provider after wiring MAUI's resource loading into the agent.
 * CreateProvider uses reflection to set ResourceLoader.ResourceProvider2 to a callback that routes
 * each XAML resource request through XamlResourceProvider, and to switch
 * DesignMode.IsDesignModeEnabled off. If either property is missing, an error is logged and the
 * provider is still returned.
 */
using System;
using System.Reflection;
using JetBrains.HotReloadAgent.Resources;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Internals;
using Application = Microsoft.Maui.Controls.Application;

namespace JetBrains.HotReloadAgent.Maui
{
  public class MauiProviderFactory : IHotReloadProviderFactory
  {
    
    /// <summary>
    /// Returns null on every call, with no checks made.
    /// </summary>
    public string CheckCompatibility()
    {
      return null;
    }

    public IHotReloadProvider CreateProvider()
    {
      ResourceLoader.ResourceLoadingResponse Callback(ResourceLoader.ResourceLoadingQuery query)
      {
        // Copies the assembly name, the resource path and the instance being loaded into the
        // agent's query type.
        var response = XamlResourceProvider.GetResourceAndTrackObject(new ResourceLoadingQueryAdapter()
        {
          AssemblyName = query.AssemblyName,
          ResourcePath = query.ResourcePath,
          Instance = query.Instance
        });

        // A null agent response is passed on as a null MAUI response; otherwise only the content
        // is copied over.
        if (response is null)
        {
          return null;
        }

        return new ResourceLoader.ResourceLoadingResponse
        {
          ResourceContent = response.ResourceContent
        };
      }

      var property = typeof(ResourceLoader).GetProperty("ResourceProvider2");
      if (property == null)
      {
        HotReloadAgent.LogError("ResourceLoader.ResourceProvider2 is null");
      }
      else
      {
        property.SetValue(null, new Func<ResourceLoader.ResourceLoadingQuery, ResourceLoader.ResourceLoadingResponse>(Callback));
      }
      
      var proprty = typeof(Microsoft.Maui.Controls.DesignMode).GetProperty("IsDesignModeEnabled");
      if (proprty == null)
      {
        HotReloadAgent.LogError("DesignMode.IsDesignModeEnabled is null");
      }
      else
      {
        proprty.SetValue(null, false);
      }

      return new MauiProvider();
    }
  }
}
