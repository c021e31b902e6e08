/*
 * Joins the untyped field reference to the engine's typed value reference.
 */
namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public interface IFieldValueReference<TValue> : IFieldValueReference, IValueReference<TValue>
  {
  }
}
