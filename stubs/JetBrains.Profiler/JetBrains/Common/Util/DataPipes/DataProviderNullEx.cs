// Stands in for the profiler libraries' data pipe transform that tells whether a pipe's value is there.
namespace JetBrains.Common.Util.DataPipes;

public static class DataProviderNullEx
{
  public static IDataProvider<bool> IsNotNull<T>(this IDataProvider<T> source) => source.Transform(value => value != null);
}
