// Stands in for the profiler libraries' factory of data pipes.
namespace JetBrains.Common.Util.DataPipes;

public static class DataProviders
{
  /// <summary>Prepares the data pipes of the process: the stand-in's need nothing.</summary>
  public static void Init()
  {
  }

  public static IDataController<T> Create<T>(T value) => new DataController<T>(value);

  public static IDataController<T> Create<T>() => new DataController<T>(default);

  public static IDataProxy<T> CreateProxy<T>(bool threadSafe) => new DataProxy<T>();

  public static IDataProvider<T> CreateConst<T>(T value) => new DataController<T>(value);

  public static IDataProvider<T> Null<T>() where T : class => new DataController<T>(null);

  public static IDataProvider<bool> False => new DataController<bool>(false);

  public static IAsyncDataController<T> CreateAsync<T>(T value, IAsyncDataControllerGroup group = null) => new AsyncDataController<T>(value);

  public static IAsyncDataControllerGroup CreateAsyncGroup() => new AsyncDataControllerGroup();
}
