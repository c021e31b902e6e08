// Stands in for the profiler libraries' bindings of a pipe the program sets to a protocol model's property.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes.FlowIntoRd;

public static class FlowIntoRdEx
{
  // The property follows the pipe for the lifetime.
  public static void BindToRd<T>(this IDataController<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
    source.Subscribe(lifetime, v => target.Value = v);
}
