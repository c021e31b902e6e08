// Stands in for the host build engine: runs the [BuildStep] methods of some assemblies, each once, handing each the artifacts it takes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using JetBrains.Application.Components;
using JetBrains.Lifetimes;

namespace JetBrains.Build;

public class BuildStepRunner
{
  private readonly List<MethodInfo> mySteps;
  private readonly List<object> myArtifacts;
  private readonly Lifetime myLifetime;

  /// <summary>The steps start from the given artifacts (inputs of the build such as folders); Lifetime and the steps' own outputs are handed in too.</summary>
  public BuildStepRunner(Lifetime lifetime, IEnumerable<Assembly> assemblies, params object[] artifacts)
  {
    myLifetime = lifetime;
    mySteps = assemblies.Distinct().SelectMany(a => a.GetTypes())
      .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
      .Where(m => m.IsDefined(typeof(BuildStepAttribute), false)).ToList();
    myArtifacts = artifacts.ToList();
  }

  public IReadOnlyList<object> Artifacts => myArtifacts;

  /// <summary>
  /// Runs every step whose single inputs are there: steps taking only single artifacts first, then one taking a
  /// collection (which gets all artifacts of its element type made so far), and so on until no step is left that can run.
  /// Returns each step run with the artifacts it produced (returned or given back through out parameters).
  /// </summary>
  public IReadOnlyList<(MethodInfo Step, IReadOnlyList<object> Produced)> Run()
  {
    var done = new List<(MethodInfo, IReadOnlyList<object>)>();
    var pending = mySteps.ToList();
    while (true)
    {
      var step = pending.FirstOrDefault(s => CanRun(s) && !s.GetParameters().Any(p => ElementType(p.ParameterType) != null))
                 ?? pending.FirstOrDefault(CanRun);
      if (step == null) return done;
      pending.Remove(step);
      var parameters = step.GetParameters();
      var arguments = parameters.Select(p => p.IsOut ? null : Resolve(p.ParameterType)).ToArray();
      var produced = Flatten(Await(step.Invoke(null, arguments))).Concat(parameters.Where(p => p.IsOut).SelectMany(p => Flatten(arguments[p.Position]))).ToList();
      myArtifacts.AddRange(produced);
      done.Add((step, produced));
    }
  }

  private bool CanRun(MethodInfo step) => step.GetParameters().All(p => p.IsOut || ElementType(p.ParameterType) != null || Resolve(p.ParameterType) != null);

  private object? Resolve(Type type)
  {
    if (type == typeof(Lifetime)) return myLifetime;
    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Optional<>))
      return Activator.CreateInstance(type, myArtifacts.FirstOrDefault(type.GetGenericArguments()[0].IsInstanceOfType));
    var element = ElementType(type);
    if (element == null) return myArtifacts.FirstOrDefault(type.IsInstanceOfType);
    var items = myArtifacts.Where(element.IsInstanceOfType).ToList();
    var array = Array.CreateInstance(element, items.Count);
    for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
    return array;
  }

  private static Type? ElementType(Type type)
  {
    if (type.IsArray) return type.GetElementType();
    if (!type.IsGenericType || type == typeof(string)) return null;
    var definition = type.GetGenericTypeDefinition();
    return definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>) ||
           definition == typeof(IList<>) || definition == typeof(ICollection<>)
      ? type.GetGenericArguments()[0]
      : null;
  }

  private static object? Await(object? result)
  {
    if (result is not Task task) return result;
    task.GetAwaiter().GetResult();
    return task.GetType().IsGenericType ? task.GetType().GetProperty("Result")!.GetValue(task) : null;
  }

  private static IEnumerable<object> Flatten(object? result)
  {
    if (result == null) yield break;
    if (result is ITuple tuple)
    {
      for (var i = 0; i < tuple.Length; i++)
        foreach (var item in Flatten(tuple[i])) yield return item;
    }
    else if (result is IEnumerable items and not string)
    {
      foreach (var item in items)
        if (item != null) yield return item;
    }
    else yield return result;
  }
}
