// Addition to the soft debugger client library's MethodMirror: members the engine calls that Debian's build lacks.
using System.Reflection;

namespace Mono.Debugger.Soft
{
  public static class MethodMirrorAdditions
  {
    extension(MethodMirror method)
    {
      /// <summary>True for a method that takes a new vtable slot instead of overriding its base's.</summary>
      public bool IsNewSlot => (method.Attributes & MethodAttributes.VtableLayoutMask) == MethodAttributes.NewSlot;
    }
  }
}
