// Stands in for the profiler engine's connection to a performance-measuring core, with its state.
using JetBrains.DataFlow;

namespace JetBrains.Profiler.Profile;

public interface IMeasureCoreHostProfile : ICoreHostProfile
{
  // Empty until the core reports it.
  IProperty<string> CommandLine { get; }
  IProperty<MeasureCoreHostProfileStates> MeasureState { get; }
  bool CanClose(CoreCloseWay way);
  void Execute(JetBrains.ProfilingInstance.MeasureCoreCommand command);
}
