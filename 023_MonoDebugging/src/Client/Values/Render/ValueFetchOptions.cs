/*
 * Two implementations of the fetch options. ValueFetchOptions exposes get-only properties, and
 * only NameAliases, InterpreterOptions and InterpretAutoProperties have setters.
 * OverridingValueFetchOptions wraps a parent and layers local overrides on top of it. A setting
 * that is read returns the local override once one is assigned, and otherwise returns the parent's
 * current value, so later changes in the parent still show through any setting that has not been
 * overridden.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Client.Values.Render;

public class ValueFetchOptions : IValueFetchOptions
{
  public bool AllowTargetInvoke { get; }
  public int EvaluationTimeout { get; }
  public bool AllowCrossThreadDependency { get; }
  public bool StopOnBreakpoints { get; }
  public bool TryInterpret { get; }
  public bool AllowDisabledMethodsInvoke { get; }
  public bool AllowCachingCompilationResult { get; }
  public bool AllowNseSpecifier { get; }
  public IReadOnlyDictionary<string, string> NameAliases { get; set; }
  public IInterpreterOptions InterpreterOptions { get; set; }
  public bool InterpretAutoProperties { get; set; }
}

internal class OverridingValueFetchOptions : IMutableValueFetchOptions
{
  /// <summary>
  /// The parent is read on every access to a setting that has no local override, rather than being
  /// copied at construction.
  /// </summary>
  private readonly IValueFetchOptions myParent;
  /// <summary>
  /// Nullable backing fields use null to mean "not overridden". Setters take non-nullable bool or
  /// int, so once an override is assigned it cannot be cleared through these properties.
  /// </summary>
  private bool? myAllowTargetInvoke;
  private int? myEvaluationTimeout;
  private bool? myAllowCrossThreadDependency;
  private bool? myStopOnBreakpoints;
  private bool? myTryInterpret;
  private bool? myAllowDisabledMethodsInvoke;
  private bool? myAllowCachingCompilationResult;
  private bool? myAllowNseSpecifier;
  [CanBeNull] private IReadOnlyDictionary<string, string> myNameAliases;
  private IInterpreterOptions myInterpreterOptions;
  private bool? myInterpretAutoProperties;

  public OverridingValueFetchOptions(IValueFetchOptions parent)
  {
    myParent = parent;
  }

  public bool AllowTargetInvoke { get => myAllowTargetInvoke ?? myParent.AllowTargetInvoke; set => myAllowTargetInvoke = value; }
  /// <summary>
  /// Zero is a real override, not "unset": after EvaluationTimeout = 0 the getter returns 0 even if
  /// the parent holds 1000.
  /// </summary>
  public int EvaluationTimeout { get => myEvaluationTimeout ?? myParent.EvaluationTimeout; set => myEvaluationTimeout = value; }
  public bool AllowCrossThreadDependency { get => myAllowCrossThreadDependency ?? myParent.AllowCrossThreadDependency; set => myAllowCrossThreadDependency = value; }
  public bool StopOnBreakpoints { get => myStopOnBreakpoints ?? myParent.StopOnBreakpoints; set => myStopOnBreakpoints = value; }
  public bool TryInterpret { get => myTryInterpret ?? myParent.TryInterpret; set => myTryInterpret = value; }
  public bool AllowDisabledMethodsInvoke {get => myAllowDisabledMethodsInvoke ?? myParent.AllowDisabledMethodsInvoke; set => myAllowDisabledMethodsInvoke = value; }
  public bool AllowCachingCompilationResult {get => myAllowCachingCompilationResult ?? myParent.AllowCachingCompilationResult; set => myAllowCachingCompilationResult = value; }
  public bool AllowNseSpecifier { get => myAllowNseSpecifier ?? myParent.AllowNseSpecifier; set => myAllowNseSpecifier = value; }
  /// <summary>
  /// Reference-typed overrides also use null as the unset marker, so assigning null restores
  /// inheritance from the parent instead of storing null.
  /// </summary>
  public IReadOnlyDictionary<string, string> NameAliases { get => myNameAliases ?? myParent.NameAliases; set => myNameAliases = value; }
  public IInterpreterOptions InterpreterOptions { get => myInterpreterOptions ?? myParent.InterpreterOptions; set => myInterpreterOptions = value;}
  public bool InterpretAutoProperties {get => myInterpretAutoProperties ?? myParent.InterpretAutoProperties; set => myInterpretAutoProperties = value; }
}
