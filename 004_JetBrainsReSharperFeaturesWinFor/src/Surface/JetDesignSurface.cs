/*
 * Replaces the design surface's private service container with one that hands out a proxy designer
 * host, and wraps every designer the surface creates. The constructor reads the base class's
 * private "_serviceContainer" field by reflection and makes it the parent of a
 * JetDesignSurfaceServiceContainer. It then wraps that container in the framework's internal
 * surface container type and writes the result back into the same field. Requests for
 * IDesignerHost get the IJetDesignerHost proxy, except when the stack shows surface activation
 * code. CreateDesigner records each component's type and assembly with the type resolution service
 * before choosing a wrapper.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading;
using JetBrains.ReSharper.Features.WinForms.Designer.JetDesigners;
using JetBrains.Reflection;
using Microsoft.DotNet.DesignTools.Designers;

using ComponentDesigner = Microsoft.DotNet.DesignTools.Designers.ComponentDesigner;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface
{
  public class JetDesignSurface : DesignSurface
  {
    public JetDesignSurface(IServiceProvider parentProvider) : base(parentProvider)
    {
      // The surface's existing container becomes the parent of the new one, so services already
      // registered there still resolve through it.
      var serviceContainer = new JetDesignSurfaceServiceContainer(this.GetDynamicField("_serviceContainer") as ServiceContainer);

      // The framework's surface container type is internal, so it is looked up by name and built
      // with non-public binding flags around the new container.
      var activator = Activator.CreateInstance(typeof(DesignSurface).Assembly.GetType("System.ComponentModel.Design.DesignSurfaceServiceContainer")!,
                  System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, binder: null, args: new object[] { serviceContainer }, culture: null);

      // Writing the instance back into the base field routes the base class's own service lookups
      // through the new container.
      this.SetDynamicFieldOrProperty(typeof(DesignSurface), "_serviceContainer", activator);
    }

    public IServiceContainer Container => ServiceContainer;

    protected override IDesigner CreateDesigner(IComponent component, bool rootDesigner)
    {
      var designer = base.CreateDesigner(component, rootDesigner);

      var typeResolutionService = this.GetService<JetTypeResolutionService>();
      if (typeResolutionService != null)
      {
        var assemblyName = component.GetType().Assembly.FullName;
        // The cache key is the type's full name, a pipe and the assembly's full name, for example
        // "MyApp.MainForm|MyApp, Version=..., Culture=neutral, PublicKeyToken=null".
        typeResolutionService.UpdateTypeToAssemblyCache($"{component.GetType()}|{assemblyName}");
      }

      // The first matching type test wins, so more specific designer kinds are tested before the
      // kinds they may derive from.
      if (designer is DocumentDesigner documentDesigner)
        return new DocumentDesignerWrapper(documentDesigner);
      if (designer is ParentControlDesigner parentControlDesigner)
        return new ParentControlDesignerWrapper(parentControlDesigner);
      if (designer is ControlDesigner controlDesigner)
        return new ControlDesignerWrapper(controlDesigner);
      if (designer is ComponentDesigner componentDesigner)
        return new ComponentDesignerWrapper(componentDesigner);
      // A designer that is a fallback factory is not returned itself; the designer it creates for
      // the component takes its place.
      if (designer is FallbackDesignerFactory fallbackDesignerFactory)
        return fallbackDesignerFactory.Create(component);

      // Any other designer, including null, is returned unwrapped.
      return designer;
    }
  }

  public class JetDesignSurfaceServiceContainer : ServiceContainer
  {
    public JetDesignSurfaceServiceContainer(IServiceProvider? parentProvider) : base(parentProvider)
    {
      // The host is resolved through the parent container given to the constructor, and the proxy
      // around it is registered under IJetDesignerHost.
      var proxyIDesignerHost = new ProxyIDesignerHost(base.GetService(typeof(IDesignerHost)) as IDesignerHost);
      AddService(typeof(IJetDesignerHost), proxyIDesignerHost);
    }

    public override object? GetService(Type serviceType)
    {
      if (serviceType == typeof(IDesignerHost))
      {
        // While the surface manager is setting the active surface or raising designer activation,
        // callers receive the real host; every other caller receives the proxy, if one is
        // registered.
        var stackTrace = Environment.StackTrace;
        if (!(stackTrace.Contains("DesignSurfaceManager.set_ActiveDesignSurface") || stackTrace.Contains("DesignerEventService.OnActivateDesigner")))
          return base.GetService(typeof(IJetDesignerHost)) ?? base.GetService(serviceType);
      }

      return base.GetService(serviceType);
    }
  }
}
