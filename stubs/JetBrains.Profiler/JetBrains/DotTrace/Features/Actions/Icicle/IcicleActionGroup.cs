// Stands in for the profiler libraries' action group of the icicle chart.
namespace JetBrains.DotTrace.Features.Actions.Icicle;

public class IcicleActionGroup
{
}
