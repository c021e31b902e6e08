// Stands in for the Armature DI container's Builder: holds rules per type and tag, falls back to its parents,
// creates instances through the constructor with an inject point or the most parameters and injects their arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BeatyBit.Armature.Core
{
  public class Builder
  {
    private readonly Dictionary<(Type, object), Registration> myRegistrations = new Dictionary<(Type, object), Registration>();
    private readonly List<IfFirstUnit> myRules = new List<IfFirstUnit>();
    private readonly Builder[] myParents;
    private readonly object myLock = new object();

    /// <summary>
    /// This stub ignores the stages argument, unlike Armature, where the stages set the order in
    /// which build actions run.
    /// </summary>
    public Builder(string name, object[] stages, params Builder[] parentBuilders)
    {
      Name = name;
      myParents = parentBuilders ?? Array.Empty<Builder>();
    }

    public string Name { get; }

    public void Add(IfFirstUnit rule) => myRules.Add(rule);

    public Registration Register(Type type, object tag)
    {
      lock (myLock)
      {
        var registration = new Registration();
        myRegistrations[(type, tag)] = registration;
        return registration;
      }
    }

    public T Build<T>() => (T) BuildUnit(typeof(T));

    public object BuildUnit(Type type, object tag = null)
    {
      if (TryBuild(type, tag, out var result)) return result;
      throw new ArmatureException($"{Name}: can't build {type.FullName}{(tag == null ? "" : $" tagged {tag}")}");
    }

    public bool TryBuild(Type type, object tag, out object result)
    {
      Registration registration;
      lock (myLock) myRegistrations.TryGetValue((type, tag), out registration);
      if (registration?.Factory != null)
      {
        result = Create(registration);
        return true;
      }
      foreach (var parent in myParents)
        if (parent.TryBuild(type, tag, out result))
          return true;
      result = null;
      return false;
    }

    private object Create(Registration registration)
    {
      if (!registration.IsSingleton) return registration.Factory(this);
      lock (registration)
      {
        if (!registration.HasInstance)
        {
          registration.Instance = registration.Factory(this);
          registration.HasInstance = true;
        }
        return registration.Instance;
      }
    }

    /// <summary>
    /// Creates the type through its constructor; the arguments are built by this builder.
    /// </summary>
    public object Construct(Type type, Registration registration)
    {
      var session = new BuildSession(type);
      // In this stub the actions of IsConstructor rules do nothing, and the constructor and its
      // arguments are chosen by the code below. Armature chooses them through those registered
      // actions.
      foreach (var rule in myRules.Where(r => r.Pattern is IsConstructor))
        rule.Action?.Process(session);
      var constructors = type.GetConstructors();
      var constructor = constructors.FirstOrDefault(c => c.GetCustomAttribute<BeatyBit.Armature.InjectAttribute>() != null)
                        ?? constructors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                        ?? throw new ArmatureException($"{Name}: {type.FullName} has no public constructor");
      var arguments = constructor.GetParameters().Select(p => BuildArgument(p, registration)).ToArray();
      try
      {
        return constructor.Invoke(arguments);
      }
      catch (TargetInvocationException e)
      {
        throw new ArmatureException($"{Name}: constructor of {type.FullName} failed", e.InnerException);
      }
    }

    private object BuildArgument(ParameterInfo parameter, Registration registration)
    {
      foreach (var rule in registration?.ArgumentRules ?? Array.Empty<Func<ParameterInfo, (bool, object)>>())
      {
        var (matched, tag) = rule(parameter);
        if (matched) return tag is ArgumentTuner.ValueTag value ? value.Value : BuildUnit(parameter.ParameterType, tag);
      }
      var inject = parameter.GetCustomAttribute<BeatyBit.Armature.InjectAttribute>();
      if (inject?.InjectionPointId != null && TryBuild(parameter.ParameterType, inject.InjectionPointId, out var tagged))
        return tagged;
      try
      {
        if (TryBuild(parameter.ParameterType, null, out var result)) return result;
      }
      // An optional argument that can't be built, as one of its own arguments is missing, takes its default.
      catch (ArmatureException) when (parameter.HasDefaultValue)
      {
      }
      if (parameter.HasDefaultValue) return parameter.DefaultValue;
      throw new ArmatureException($"{Name}: can't build argument {parameter.Name} of type {parameter.ParameterType.FullName} for {parameter.Member.DeclaringType?.FullName}");
    }

    private class BuildSession : IBuildSession
    {
      public BuildSession(Type type) => BuildingType = type;
      public Type BuildingType { get; }
      public BuildResult BuildResult => default;
      public BuildChain Stack => new BuildChain(new UnitId(BuildingType, null));
    }
  }
}
