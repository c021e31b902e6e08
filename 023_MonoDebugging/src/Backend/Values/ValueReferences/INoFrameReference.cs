namespace Mono.Debugging.Backend.Values.ValueReferences
{
  /// <summary>
  /// Marks a reference that no stack frame holds, such as an object found on the heap.
  /// </summary>
  public interface INoFrameReference
  {
  }
}
