/*
 * Joins the untyped property reference to the engine's typed value reference.
 */
namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public interface IPropertyValueReference<TValue> : IPropertyValueReference, IValueReference<TValue>
  {
  }
}
