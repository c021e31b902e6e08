using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft
{
  public static class TypeMirrorUtil
  {
    /// <summary>
    /// The generic definition of a generic type; the type itself when it isn't generic or the runtime
    /// (protocol before 2.12) can't give its definition, so the result is never null.
    /// </summary>
    [NotNull]
    public static TypeMirror GetGenericTypeDefinitionSafe([NotNull] TypeMirror type)
    {
      if (!type.IsGenericType || type.IsGenericTypeDefinition || !type.VirtualMachine.Version.AtLeast(2, 12))
        return type;
      return type.GetGenericTypeDefinition();
    }
  }
}
