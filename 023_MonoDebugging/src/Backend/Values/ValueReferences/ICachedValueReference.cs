using JetBrains.Annotations;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  /// <summary>
  /// Caches the evaluated value; GetValueNoCache bypasses the cache and ResetCache forces the next
  /// read to re-evaluate.
  /// </summary>
  public interface ICachedValueReference<TValue> : IValueReference<TValue> {
    /// <summary>
    /// Evaluates value without caching
    /// </summary>
    [NotNull]
    TValue GetValueNoCache(IValueFetchOptions options);

    /// <summary>
    /// Resets value evaluation cache
    /// </summary>
    void ResetCache();
  }
}
