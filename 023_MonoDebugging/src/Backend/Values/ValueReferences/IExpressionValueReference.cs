/*
 * Extends a value reference with the expression string it exposes.
 */
namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IExpressionValueReference : IValueReference {
    string Expression { get; }
  }
}
