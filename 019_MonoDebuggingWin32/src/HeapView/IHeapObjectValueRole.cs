using Mono.Debugging.Backend.Values.ValueRoles;

namespace Mono.Debugging.Win32.HeapView
{
  /// <summary>
  /// An object view read from the raw heap layout rather than from a live value.
  /// </summary>
  public interface IHeapObjectValueRole<TValue> : IObjectValueRole<TValue> where TValue : class
  {
  }
}
