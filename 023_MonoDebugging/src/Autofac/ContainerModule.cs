/*
 * Autofac modules that scan a set of assemblies and register each class accepted by the subclass's
 * ShouldRegisterType as one shared instance. Load first gathers the accepted types and hides every
 * class that is a base class of another accepted type. It then registers the rest as themselves,
 * as their filtered interfaces and as their base classes. It injects properties marked Injected
 * and calls Initialize on IInitializable instances. GlobalComponentsModule accepts classes that
 * carry the global attribute, while the session attribute and DebuggerType let a class state which
 * kind of debugger it serves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Util;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Autofac
{
  public abstract class ComponentsModuleBase : global::Autofac.Module
  {
    private readonly ISet<Assembly> myAssemblies;

    protected ComponentsModuleBase(ISet<Assembly> assemblies)
    {
      myAssemblies = assemblies;
    }

    protected override void Load(ContainerBuilder builder)
    {
      var types = myAssemblies
        .SelectMany(assembly => assembly.GetLoadableTypes()).ToArray()
        .Where(ShouldRegisterType).ToArray();

      //initialize the hidden type set.
      var hiddenTypes = new HashSet<Type>();

      // Every base class of an accepted type, up to object, is hidden, and generic bases are
      // reduced to their definition. For example, if A : B and both are accepted, B is skipped and
      // resolving B yields A through AsBaseTypes. Without this, B would have two components.
      foreach (var type in types)
      {
        var baseType = type;
        while (true)
        {
          //add the base type to the hidden list.
          //if it's a generic type, add its generic type definition.
          baseType = baseType.BaseType;
          if (baseType == null)
            break;

          hiddenTypes.Add(baseType.IsGenericType ? baseType.GetGenericTypeDefinition() : baseType);
        }
      }

      // Scanning covers only the non-generic candidates. Hidden types are dropped here, and every
      // interface passes through ShouldRegisterAsInterface.
      builder
        .RegisterAssemblyTypes(myAssemblies.ToArray())
        .Where(type => ShouldRegisterType(type) && !hiddenTypes.Contains(type))
        .AsSelf()
        .AsImplementedInterfaces(ShouldRegisterAsInterface)
        .AsBaseTypes()
        .SingleInstance()
        .PropertiesAutowired(MarkedPropertiesSelector.Instance, true)
        .OnActivated(args =>
        {
          // This runs on each activation, which happens once per container because the
          // registration is SingleInstance.
          if (args.Instance is IInitializable initializable)
            initializable.Initialize();
        });

      // Open generic definitions are registered separately through RegisterGeneric, with the same
      // sharing, property and initialization rules but without base-type services; only their open
      // generic interfaces can be services of an open generic.
      var genericTypeDefinitions = types.Where(t => t.GetTypeInfo().IsClass && !t.GetTypeInfo().IsAbstract &&
        t.IsGenericTypeDefinition && ShouldRegisterType(t) && !hiddenTypes.Contains(t));
      foreach (var genTypeDefinition in genericTypeDefinitions.ToArray())
      {
        // For example, for Repo<T> : IRepo<T>, IComparable<int>, only IRepo<> is kept as a
        // service.
        builder.RegisterGeneric(genTypeDefinition)
          .AsSelf()
          .AsImplementedInterfaces(t => t.ContainsGenericParameters && ShouldRegisterAsInterface(t))
          .SingleInstance()
          .PropertiesAutowired(MarkedPropertiesSelector.Instance, true)
          .OnActivated(args =>
          {
            if (args.Instance is IInitializable initializable)
              initializable.Initialize();
          });
      }
    }

    protected abstract bool ShouldRegisterType(Type type);

    /// <summary>
    /// This is virtual so subclasses can narrow the interface services further. The default leaves
    /// out IOrdered, the IApplicable family and interfaces marked HiddenService, and the class
    /// stays resolvable as itself.
    /// </summary>
    protected virtual bool ShouldRegisterAsInterface(Type type) =>
      NotSpecialInterface(type) && !HiddenService(type);

    private static bool HiddenService(Type type) =>
      type.GetCustomAttribute<HiddenServiceAttribute>() != null;

    private static bool NotSpecialInterface(Type type)
    {
      if (type == typeof(IOrdered))
        return false; //it's our interface

      if (!type.IsGenericType) return true;

      var typeDef = type.GetGenericTypeDefinition();
      // Generic interfaces are compared by their definition, so IApplicable<string> and
      // IApplicable<int, Foo> are both excluded, while any other generic interface passes.
      return typeDef != typeof(IApplicable<>) && typeDef != typeof(IApplicable<,>) && typeDef != typeof(IApplicable<,,>) && typeDef != typeof(IApplicable<,,,>);
    }
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public class DebuggerAssemblyAttribute : Attribute
  {
    public IReadOnlyCollection<string> IncludedDependencies { get; }

    public DebuggerAssemblyAttribute(params string[] includedDependencies)
    {
      IncludedDependencies = includedDependencies;
    }
  }

  /// <summary>
  /// Inherited is left at its default, so GetCustomAttribute also finds this attribute on
  /// subclasses of a marked class and they are registered too.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class), JetBrains.Annotations.MeansImplicitUse]
  public class DebuggerGlobalComponentAttribute : Attribute
  {
  }


  /// <summary>
  /// Inherited = false means a subclass of a session component is picked up only if it carries the
  /// attribute itself.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false), JetBrains.Annotations.MeansImplicitUse]
  public class DebuggerSessionComponentAttribute : Attribute
  {
    [NotNull]
    public Type DebuggerType { get; }

    /// <summary>
    /// A null argument means typeof(DebuggerType), which matches every debugger kind. Any type that
    /// does not derive from DebuggerType throws ArgumentOutOfRangeException.
    /// </summary>
    public DebuggerSessionComponentAttribute(Type debuggerType = null)
    {
      if (debuggerType == null)
        debuggerType = typeof(DebuggerType);
      if (!typeof(DebuggerType).IsAssignableFrom(debuggerType)) throw new ArgumentOutOfRangeException(nameof(debuggerType));

      DebuggerType = debuggerType;
    }
  }

  /// <summary>
  /// The protected constructor means that only subclasses or the shared AnyDebugger instance exist.
  /// SessionComponentsModule matches them by their runtime type.
  /// </summary>
  public class DebuggerType
  {
    public static readonly DebuggerType AnyDebugger = new DebuggerType();

    protected DebuggerType()
    {
    }
  }

  public class GlobalComponentsModule : ComponentsModuleBase
  {
    public GlobalComponentsModule(ISet<Assembly> assemblies) : base(assemblies)
    {
    }

    protected override bool ShouldRegisterType(Type type) =>
      type.IsClass && !type.IsAbstract && type.GetCustomAttribute<DebuggerGlobalComponentAttribute>() != null;
  }

  /// <summary>
  /// ShouldRegisterAsInterface checks this attribute only on interfaces; base-class services added
  /// by AsBaseTypes ignore it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
  public class HiddenServiceAttribute : Attribute
  {
    public HiddenServiceAttribute()
    {
    }
  }
}
