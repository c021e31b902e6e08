// Stands in for the viewable-collections library's IViewableProperty: a value that tells its watchers the current value and every change.
namespace JetBrains.Collections.Viewable
{
  public interface IViewableProperty<T> : ISource<T>
  {
    T Value { get; set; }

    bool HasValue { get; }

    ISource<T> Change { get; }
  }
}
