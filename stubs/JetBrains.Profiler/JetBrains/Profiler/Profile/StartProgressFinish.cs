// Stands in for the profiler engine's steps of a core operation.
namespace JetBrains.Profiler.Profile;

public enum StartProgressFinish
{
  Start,
  Update,
  Finish
}
