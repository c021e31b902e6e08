// Stands in for the viewable-collections library's IViewableProperty: a watched value that anyone holding it may set.
namespace JetBrains.Collections.Viewable
{
  public interface IViewableProperty<T> : IReadonlyProperty<T>
  {
    new T Value { get; set; }
  }
}
