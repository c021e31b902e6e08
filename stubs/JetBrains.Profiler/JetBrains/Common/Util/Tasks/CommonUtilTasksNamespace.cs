// Stands in for the profiler libraries' task helpers namespace, which the coverage plug-in imports without taking a type from it.

namespace JetBrains.Common.Util.Tasks;

public static class CommonUtilTasksNamespace
{
}
