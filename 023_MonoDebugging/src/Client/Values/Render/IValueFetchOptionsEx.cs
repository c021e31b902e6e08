/*
 * Extension helpers on fetch options: one throws TargetInvokeDisabledException when target
 * invocation is off, the other reads an interpreter hook flag.
 */
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Client.Values.Render;

public static class IValueFetchOptionsEx
{
  public static void AssertTargetInvokeAllowed(this IValueFetchOptions options)
  {
    if (!options.AllowTargetInvoke)
      throw new TargetInvokeDisabledException();
  }
  
  public static bool IsDFA(this IValueFetchOptions options) => 
    options.InterpreterOptions.Hook_DFAHelperMethods;
}
