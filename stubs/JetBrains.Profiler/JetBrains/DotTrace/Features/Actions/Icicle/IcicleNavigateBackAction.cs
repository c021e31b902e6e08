// Stands in for the profiler libraries' snapshot-view action that goes back in the icicle chart's navigation.
namespace JetBrains.DotTrace.Features.Actions.Icicle;

public class IcicleNavigateBackAction
{
}
