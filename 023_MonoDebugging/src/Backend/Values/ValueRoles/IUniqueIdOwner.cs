namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
  /// Time when role's value is reference to some object
  /// </summary>
  public interface IUniqueIdOwner {
    /// <summary>
    /// Id of underlying GC Heap object.
    /// </summary>
    long UniqueId { get; }
  }
}
