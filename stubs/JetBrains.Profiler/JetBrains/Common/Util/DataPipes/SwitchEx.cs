// Stands in for the profiler libraries' switching of data pipes onto asynchronous delivery; the Switch of a pipe
// itself stands in CombineEx.
namespace JetBrains.Common.Util.DataPipes;

public static class SwitchEx
{
}
