using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A value that can be assigned, such as a local variable or a field.
  /// </summary>
  public interface IWriteableValue : IValue
  {
    bool IsWriteable { get; }

    void SetValueFrom(IValue newValue, IValueFetchOptions options);
  }
}
