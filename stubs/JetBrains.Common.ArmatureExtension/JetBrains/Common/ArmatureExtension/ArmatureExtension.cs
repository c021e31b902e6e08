// Stands in for the profiler libraries' Armature extensions: a singleton that lives as long as a lifetime.
using BeatyBit.Armature;
using JetBrains.Lifetimes;

namespace JetBrains.Common.ArmatureExtension
{
  public static class ArmatureExtension
  {
    /// <summary>
    /// One instance until the lifetime ends; then it is disposed and forgotten.
    /// </summary>
    public static void AsSingleton(this FinalTuner tuner, Lifetime lifetime)
    {
      tuner.AsSingleton();
      lifetime.OnTermination(tuner.Registration.Reset);
    }
  }
}
