// Addition to the soft debugger client library's TypeMirror: the comparer of types by the runtime type they stand for.
using System.Collections.Generic;

namespace Mono.Debugger.Soft
{
  public static class TypeMirrorAdditions
  {
    extension(TypeMirror)
    {
      public static IEqualityComparer<TypeMirror> EqualityComparer => MirrorEqualityComparer<TypeMirror>.Instance;
    }
  }
}
