/*
 * Wraps two generic-method queries on a method mirror so they are sent only when the connected
 * runtime's protocol version supports them, and gives a neutral answer otherwise.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using JetBrains.Util;

namespace Mono.Debugging.Soft.Utils
{
  public static class MethodMirrorUtil
  {
    /// <summary>
    /// Below protocol 2.15, or for a non-generic method, an empty read-only list comes back and
    /// nothing is asked of the runtime.
    /// </summary>
    public static IReadOnlyList<TypeMirror> GetGenericArgumentsSafe(this MethodMirror methodMirror) =>
      methodMirror.VirtualMachine.Version.AtLeast(2, 15) && methodMirror.IsGenericMethod
        ? methodMirror.GetGenericArguments()
        : EmptyList<TypeMirror>.ReadOnly;

    [NotNull]
    public static MethodMirror GetGenericMethodDefinitionSafe([NotNull] this MethodMirror methodMirror)
    {
      // Before protocol 2.12 the definition cannot be requested, so the method itself is returned,
      // even if it is a constructed generic method.
      if (!methodMirror.VirtualMachine.Version.AtLeast(2, 12))
        return methodMirror;
      if (methodMirror.IsGenericMethodDefinition || !methodMirror.IsGenericMethod)
        return methodMirror;
      return methodMirror.GetGenericMethodDefinition();
    }
  }
}
