// Stands in for the platform's data-flow ISignal: a viewable signal under the data-flow name.
namespace JetBrains.DataFlow
{
  public interface ISignal<T> : JetBrains.Collections.Viewable.ISignal<T>
  {
  }
}
