// Stands in for the DI container's shortcuts: a type built as itself once, and a registration that replaces an earlier one.
using BeatyBit.Armature.Core;

namespace BeatyBit.Armature
{
  public static class TreatingTunerEx
  {
    public static void AsSingleton<T>(this TreatingTuner<T> tuner) => tuner.AsIs().AsSingleton();

    /// <summary>Registers anew; the container keeps one registration per type, so the last one wins.</summary>
    public static TreatingTuner<T> TreatOverride<T>(this Builder builder, object tag = null) => builder.Treat<T>(tag);
  }
}
