/*
 * Marks objects that carry a persistent tag, exposed as IPersistentTag.
 */
namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IPersistentTagOwner {
    IPersistentTag Tag { get; }
  }
}
