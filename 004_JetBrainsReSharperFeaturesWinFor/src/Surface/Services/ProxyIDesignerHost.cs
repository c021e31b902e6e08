/*
 * Wraps an IDesignerHost and forwards every member to it unchanged, except GetDesigner. For
 * callers outside a fixed list of assemblies, GetDesigner replaces the designer wrapper types with
 * the designers they wrap. Services, transactions, components and event subscriptions all live on
 * the wrapped host, so state added through the proxy is visible to code that uses the host
 * directly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using JetBrains.ReSharper.Features.WinForms.Designer.JetDesigners;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public class ProxyIDesignerHost : IJetDesignerHost
  {
    private readonly IDesignerHost myHost;
    /// <summary>
    /// Callers from these assemblies get the wrapper object itself from GetDesigner. Every other
    /// caller gets the inner designer.
    /// </summary>
    private readonly string[] myIgnoredAssemblies = 
      ["System.Windows.Forms.Design", "System.ComponentModel.TypeConverter", "JetBrains.ReSharper.Features.WinForms.Designer.External.Core"];

    public ProxyIDesignerHost(IDesignerHost host)
    {
      myHost = host;
    }
    
    public object? GetService(Type serviceType) 
      => myHost.GetService(serviceType);
    
    public void AddService(Type serviceType, ServiceCreatorCallback callback)
      => myHost.AddService(serviceType, callback);
    
    public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
      => myHost.AddService(serviceType, callback, promote);

    public void AddService(Type serviceType, object serviceInstance) 
      => myHost.AddService(serviceType, serviceInstance);
    
    public void AddService(Type serviceType, object serviceInstance, bool promote) 
      => myHost.AddService(serviceType, serviceInstance, promote);

    public void RemoveService(Type serviceType) 
      => myHost.RemoveService(serviceType);
    
    public void RemoveService(Type serviceType, bool promote) 
      => myHost.RemoveService(serviceType, promote);

    public void Activate() 
      => myHost.Activate();
    
    public IComponent CreateComponent(Type componentClass) 
      => myHost.CreateComponent(componentClass);
    
    public IComponent CreateComponent(Type componentClass, string name) 
      => myHost.CreateComponent(componentClass, name);

    public DesignerTransaction CreateTransaction() 
      => myHost.CreateTransaction();
    
    /// <summary>
    /// A null description is passed to the wrapped host as null; the null-forgiving operator only
    /// silences the compiler.
    /// </summary>
    public DesignerTransaction CreateTransaction(string? description) 
      => myHost.CreateTransaction(description!);

    public void DestroyComponent(IComponent component) 
      => myHost.DestroyComponent(component);

    /// <summary>
    /// Designers that are not one of the four wrapper types are returned as they are, whoever the
    /// caller is.
    /// </summary>
    public IDesigner? GetDesigner(IComponent component)
    {
      var designer = myHost.GetDesigner(component);
      if (designer is ParentControlDesignerWrapper or ControlDesignerWrapper or ComponentDesignerWrapper or DocumentDesignerWrapper)
      {
        // This is the assembly of the method that called GetDesigner. For example, a call made
        // from System.Windows.Forms.Design returns the wrapper, while a call from a third-party
        // designer assembly returns WrappedDesigner.
        var assemblyName = Assembly.GetCallingAssembly().GetName().Name;
        if (!myIgnoredAssemblies.Contains(assemblyName))
        {
          // Each wrapper type exposes its inner designer through WrappedDesigner. The fallback arm
          // only keeps the switch exhaustive, because the outer check already limits the designer
          // to these four types.
          return designer switch
          {
            DocumentDesignerWrapper d => d.WrappedDesigner,
            ParentControlDesignerWrapper p => p.WrappedDesigner,
            ControlDesignerWrapper c => c.WrappedDesigner,
            ComponentDesignerWrapper d => d.WrappedDesigner,
            _ => designer
          };
        }
      }
      return designer;
    }

    public Type? GetType(string typeName) 
      => myHost.GetType(typeName);

    public IContainer? Container 
      => myHost.Container;
    
    public bool InTransaction 
      => myHost.InTransaction;
    
    public bool Loading 
      => myHost.Loading;
    
    public IComponent? RootComponent 
      => myHost.RootComponent;
    
    public string? RootComponentClassName 
      => myHost.RootComponentClassName;
    
    public string? TransactionDescription 
      => myHost.TransactionDescription;

    /// <summary>
    /// Handlers are attached directly to the wrapped host's event. To detach one through the proxy,
    /// the same delegate instance must be passed.
    /// </summary>
    public event EventHandler? Activated
    {
      add => myHost.Activated += value;
      remove => myHost.Activated -= value;
    }
    
    public event EventHandler? Deactivated
    {
      add => myHost.Deactivated += value;
      remove => myHost.Deactivated -= value;
    }
    
    public event EventHandler? LoadComplete
    {
      add => myHost.LoadComplete += value;
      remove => myHost.LoadComplete -= value;
    }

    public event DesignerTransactionCloseEventHandler? TransactionClosed
    {
      add => myHost.TransactionClosed += value;
      remove => myHost.TransactionClosed -= value;
    }

    public event DesignerTransactionCloseEventHandler? TransactionClosing
    {
      add => myHost.TransactionClosing += value;
      remove => myHost.TransactionClosing -= value;
    }
    
    public event EventHandler? TransactionOpened
    {
      add => myHost.TransactionOpened += value;
      remove => myHost.TransactionOpened -= value;
    }
    
    public event EventHandler? TransactionOpening
    {
      add => myHost.TransactionOpening += value;
      remove => myHost.TransactionOpening -= value;
    }

    /// <summary>
    /// Equality goes through Equals on the proxy itself, not on the wrapped host, and != is simply
    /// the negation of ==.
    /// </summary>
    public static bool operator ==(ProxyIDesignerHost obj1, object? obj2)
    {
      return obj1.Equals(obj2);
    }
    
    public static bool operator !=(ProxyIDesignerHost obj1, object? obj2)
    {
      return !(obj1 == obj2);
    }
  }
}
