/*
 * References one array element by its per-dimension indices and the containing array's reference.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IArrayElementValueReference<TValue> : IValueReference<TValue> {
    [NotNull]
    int[] Indices { get; }

    [NotNull]
    IValueReference<TValue> ArrayReference { get; }
  }
}
