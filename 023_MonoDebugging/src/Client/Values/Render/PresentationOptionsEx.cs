/*
 * Derives adjusted option objects without changing the originals: each override is applied to a
 * fresh wrapper around the given options. Predicate helpers check whether a combination of flags
 * is already in effect.
 */
using System;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Client.Values.Render
{
  public static class PresentationOptionsEx
  {
    /// <summary>
    /// The overrider runs once, synchronously, on the new wrapper before it is returned. Settings
    /// the overrider leaves alone keep reading through to options.
    /// </summary>
    public static IValueFetchOptions WithOverridden(this IValueFetchOptions options, Action<IMutableValueFetchOptions> overrider)
    {
      var result = new OverridingValueFetchOptions(options);
      overrider(result);
      return result;
    }

    public static IPresentationOptions WithOverridden(this IPresentationOptions options, Action<IMutablePresentationOptions> overrider)
    {
      var result = new OverridingPresentationOptions(options);
      overrider(result);
      return result;
    }

    /// <summary>
    /// True only when all three invoke flags are on; any single false makes the result false.
    /// </summary>
    public static bool IsFullInvokesAllowedOptions(this IValueFetchOptions options)
    {
      return options.AllowTargetInvoke && options.AllowCrossThreadDependency && options.AllowDisabledMethodsInvoke;
    }

    /// <summary>
    /// Passing false gives options with all three flags off, the inverse of the default call.
    /// </summary>
    public static IValueFetchOptions AllowFullInvokes(this IValueFetchOptions options, bool allow = true)
    {
      return options.WithOverridden(fetchOptions =>
      {
        fetchOptions.AllowTargetInvoke = allow;
        fetchOptions.AllowCrossThreadDependency = allow;
        fetchOptions.AllowDisabledMethodsInvoke = allow;
      });
    }

    /// <summary>
    /// Unlike the presentation overload, this one also raises EvaluationTimeout to int.MaxValue on
    /// the clone, besides enabling full invokes and turning off private-member grouping.
    /// </summary>
    public static IEvaluationOptions PatchOptionsForCollectionVisualizers(this IEvaluationOptions options)
    {
      return options.Apply(options.AllowFullInvokes()).MutableCloneWith(x =>
      {
        x.GroupPrivateMembers = false;
        x.EvaluationTimeout = int.MaxValue;
      });
    }

    public static IPresentationOptions PatchOptionsForCollectionVisualizers(this IPresentationOptions options)
    {
      return options.WithOverridden(x =>
      {
        x.GroupPrivateMembers = false;
        x.AllowTargetInvoke = true;
        x.AllowCrossThreadDependency = true;
        x.AllowDisabledMethodsInvoke = true;
      });
    }

    /// <summary>
    /// Options returned by the presentation overload of PatchOptionsForCollectionVisualizers always
    /// pass this check, because their top-layer overrides take precedence over the parent.
    /// </summary>
    public static bool IsOptionsConfiguredForCollectionVisualizers(this IPresentationOptions options)
    {
      return !options.GroupPrivateMembers &&
             options.IsFullInvokesAllowedOptions();
    }

    public static IValueFetchOptions AllowCachingCompilationResult(this IValueFetchOptions options)
    {
      return options.WithOverridden(x =>
      {
        x.AllowCachingCompilationResult = true;
      });
    }

    /// <summary>
    /// Returns the first specifier that parses as an integer, in whatever order the set enumerates.
    /// Example: {"nq", "10"} gives true and count 10. A null set, or one with no numeric entry,
    /// gives false and count 0, because int.TryParse also zeroes count when it fails. Signed text
    /// such as "-3" parses too.
    /// </summary>
    public static bool GetElementCountFormat(this IPresentationOptions options, out int count)
    {
      // Set first because the early return on a null set must still assign the out parameter.
      count = 0;
      var set = options.FormatSpecifiers;
      if (set == null) return false;
      foreach (var specifier in set)
      {
        if (int.TryParse(specifier, out count)) return true;
      }
      return false;
    }
  }
}
