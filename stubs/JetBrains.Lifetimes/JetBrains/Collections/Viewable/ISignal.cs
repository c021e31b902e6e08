// Stands in for the viewable-collections library's ISignal: a source whose values are fired by hand.
namespace JetBrains.Collections.Viewable
{
  public interface ISignal<T> : ISource<T>
  {
    void Fire(T value);
  }
}
