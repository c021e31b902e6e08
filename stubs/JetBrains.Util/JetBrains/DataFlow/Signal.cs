// Stands in for the platform's data-flow Signal: a named viewable signal.
namespace JetBrains.DataFlow
{
  public class Signal<T> : JetBrains.Collections.Viewable.Signal<T>, ISignal<T>
  {
    public Signal(string name = null)
    {
      Name = name;
    }

    public Signal(PropertyId<T> id, JetBrains.Util.ILogger logger) : this(id.Name)
    {
    }

    public string Name { get; }
  }
}
