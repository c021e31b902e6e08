// Stands in for the profiler libraries' data provider of a fixed value.
namespace JetBrains.Common.Util.DataPipes;

public static class DataProviderEx
{
  public static IDataProvider<T> AsDataProvider<T>(this T value) => DataProviders.Create(value);
}
