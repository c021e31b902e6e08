/*
 * Wraps a single string value that serves as a persistent tag.
 */
namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IPersistentTag {
    string Value { get; }
  }
}
