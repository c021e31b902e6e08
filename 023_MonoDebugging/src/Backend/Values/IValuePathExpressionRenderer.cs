using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values
{
  /// <summary>
  /// Writes an expression, in the debuggee's language, that reaches a value.
  /// </summary>
  public interface IValuePathExpressionRenderer<TValue> where TValue : class
  {
    string GetExpressionForValue(IValueEntity value, IValueFetchOptions options);
  }
}
