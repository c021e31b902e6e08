// Stands in for the viewable-collections library's awaiting of a property: the task of its first non-null value.
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class ViewableAsyncEx
  {
    /// <summary>The current value when it is not null, else the next one; canceled when the lifetime ends first.</summary>
    public static Task<T> NextNotNullValueAsync<T>(this IReadonlyProperty<T> property, Lifetime lifetime) where T : class
    {
      var source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
      var definition = new LifetimeDefinition(lifetime);
      definition.Lifetime.OnTermination(() => source.TrySetCanceled());
      property.Advise(definition.Lifetime, value =>
      {
        if (value == null || !source.TrySetResult(value)) return;
        definition.Terminate();
      });
      return source.Task;
    }
  }
}
