namespace Mono.Debugging.Backend.Values.ValueReferences
{
  /// <summary>
  /// Marks a reference whose value can't be fetched as a real debuggee value.
  /// </summary>
  public interface INoRealValueReference
  {
  }
}
