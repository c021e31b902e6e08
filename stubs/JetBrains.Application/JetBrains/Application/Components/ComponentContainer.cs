// Stands in for the host platform's component container: creates each registered component once and hands in what its constructor asks for (a logger named after the component for ILogger).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Application.Components;

public class ComponentContainer : IComponentContainer, IContainerComposing
{
  private readonly ComponentContainer? myParent;
  private readonly List<object> myInstances = new();
  private readonly List<Type> myComponentTypes = new();
  private readonly Dictionary<Type, object> myCreated = new();
  private readonly HashSet<Type> myCreating = new();

  public ComponentContainer(Lifetime lifetime, ComponentContainer? parent = null)
  {
    Lifetime = lifetime;
    myParent = parent;
  }

  /// <summary>The lifetime handed to the components; they are disposed when it ends.</summary>
  public Lifetime Lifetime { get; }

  /// <summary>Hands in a ready service (an IDE stand-in, a setting, ...) that components may ask for by its type or interfaces.</summary>
  public ComponentContainer Register(object instance)
  {
    lock (myCreated) myInstances.Add(instance);
    return this;
  }

  /// <summary>Registers component classes, each created once: on <see cref="Compose"/> or when first asked for.</summary>
  public ComponentContainer Register(IEnumerable<Type> componentTypes)
  {
    lock (myCreated) myComponentTypes.AddRange(componentTypes.Except(myComponentTypes));
    return this;
  }

  /// <summary>Creates every registered component, as the IDE does when the container starts.</summary>
  public ComponentContainer Compose()
  {
    lock (myCreated)
      foreach (var type in myComponentTypes.ToList()) Create(type);
    myComposed.TrySetResult();
    return this;
  }

  public Task WhenContainerAsyncComposed() => myComposed.Task;

  private readonly TaskCompletionSource myComposed = new(TaskCreationOptions.RunContinuationsAsynchronously);

  public T GetComponent<T>() where T : class =>
    TryGetComponent<T>() ?? throw new InvalidOperationException($"No component of type {typeof(T)}");

  public T? TryGetComponent<T>() where T : class => (T?)TryResolve(typeof(T));

  public IEnumerable<T> GetComponents<T>() where T : class => ResolveAll(typeof(T)).Cast<T>().ToList();

  /// <summary>What a constructor parameter of this type gets, or null when there is nothing to hand in.</summary>
  public object? TryResolve(Type type)
  {
    lock (myCreated)
    {
      if (type == typeof(Lifetime)) return Lifetime;
      if (type.IsInstanceOfType(this)) return this;
      if (type.IsArray) return ToArray(type.GetElementType()!, ResolveAll(type.GetElementType()!));
      if (type.IsGenericType)
      {
        var definition = type.GetGenericTypeDefinition();
        var argument = type.GetGenericArguments()[0];
        if (definition == typeof(ILazy<>))
          return Activator.CreateInstance(typeof(LazyComponent<>).MakeGenericType(argument), this);
        if (definition == typeof(Optional<>))
          return Activator.CreateInstance(type, TryResolve(argument));
        if (definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>) ||
            definition == typeof(IList<>) || definition == typeof(ICollection<>))
          return ToArray(argument, ResolveAll(argument));
      }
      var instance = myInstances.FirstOrDefault(type.IsInstanceOfType);
      if (instance != null) return instance;
      var componentType = myComponentTypes.FirstOrDefault(type.IsAssignableFrom);
      if (componentType != null) return Create(componentType);
      return myParent?.TryResolve(type);
    }
  }

  private IEnumerable<object> ResolveAll(Type type)
  {
    lock (myCreated)
    {
      var own = myInstances.Where(type.IsInstanceOfType)
        .Concat(myComponentTypes.Where(type.IsAssignableFrom).Select(Create)).ToList();
      return myParent == null ? own : myParent.ResolveAll(type).Concat(own).ToList();
    }
  }

  private object Create(Type type)
  {
    if (myCreated.TryGetValue(type, out var created)) return created;
    if (!myCreating.Add(type)) throw new InvalidOperationException($"Component {type} asks for itself through its constructor");
    try
    {
      // The first constructor (public, longest first) whose parameters can all be handed in.
      var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .OrderByDescending(c => c.IsPublic).ThenByDescending(c => c.GetParameters().Length).ToList();
      string? missing = null;
      ConstructorInfo? constructor = null;
      object?[] arguments = Array.Empty<object?>();
      foreach (var candidate in constructors)
      {
        var candidateArguments = candidate.GetParameters().Select(p => (p.ParameterType == typeof(ILogger) ? Logger.GetLogger(type) : TryResolve(p.ParameterType)) ?? (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
        var absent = candidate.GetParameters().FirstOrDefault(p => !p.HasDefaultValue && candidateArguments[p.Position] == null);
        if (absent == null) { constructor = candidate; arguments = candidateArguments; break; }
        missing ??= $"{absent.ParameterType} {absent.Name}";
      }
      if (constructor == null) throw new InvalidOperationException($"Component {type}: nothing to hand in for {missing}");
      var component = constructor.Invoke(arguments);
      myCreated[type] = component;
      if (component is IDisposable disposable) Lifetime.OnTermination(disposable);
      return component;
    }
    catch (TargetInvocationException e) when (e.InnerException != null)
    {
      throw new InvalidOperationException($"Component {type} failed to start: {e.InnerException.Message}", e.InnerException);
    }
    finally
    {
      myCreating.Remove(type);
    }
  }

  private static Array ToArray(Type elementType, IEnumerable<object> items)
  {
    var list = items.ToList();
    var array = Array.CreateInstance(elementType, list.Count);
    for (var i = 0; i < list.Count; i++) array.SetValue(list[i], i);
    return array;
  }

  private sealed class LazyComponent<T>(ComponentContainer container) : ILazy<T>
  {
    private readonly Lazy<T> myValue = new(() => (T)(container.TryResolve(typeof(T)) ??
      throw new InvalidOperationException($"No component of type {typeof(T)}")));

    public T Value => myValue.Value;
  }
}
