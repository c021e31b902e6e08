namespace Mono.Debugging.Backend.Values.ValueRoles
{
  /// <summary>
  /// Role of a null reference bound to a typed value reference.
  /// </summary>
  public interface INullReferenceRole<TValue> : INullReferenceRole, IValueRole<TValue>
  {
  }
}
