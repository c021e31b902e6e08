/*
 * Extension methods that view untyped value references as references to ICorValue, one at a time
 * or over a sequence; the sequence form is lazy and converts each element as it is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Win32.Utils
{
  public static class CorValueReferenceEx
  {
    [NotNull]
    public static IValueReference<ICorValue> ToCorRef([NotNull] this IValueReference reference)
    {
      return reference.As<ICorValue>();
    }

    [NotNull]
    public static IEnumerable<IValueReference<ICorValue>> ToCorRefs([NotNull] this IEnumerable<IValueReference> references)
    {
      return references.Select(x => x.ToCorRef());
    }
  }
}
