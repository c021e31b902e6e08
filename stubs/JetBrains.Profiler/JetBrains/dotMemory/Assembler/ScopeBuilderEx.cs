// Stands in for the memory profiler's registration shortcut on its scopes' builders: the DI container's own.
using BeatyBit.Armature;
using BeatyBit.Armature.Core;

namespace JetBrains.dotMemory.Assembler
{
  public static class ScopeBuilderEx
  {
    public static TreatingTuner<T> Treat<T>(this Builder builder, object tag = null) => BuilderExtension.Treat<T>(builder, tag);
  }
}
