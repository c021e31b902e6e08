// Stands in for the profiler libraries' snapshot component that holds one changing value: its controller and the provider that follows it.
namespace JetBrains.Common.Util.DataPipes;

public class DataControllerContainer<T>
{
  public DataControllerContainer(T value) => Controller = new DataController<T>(value);

  public IDataController<T> Controller { get; }

  public IDataProvider<T> Provider => Controller;
}
