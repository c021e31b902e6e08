namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A node that only groups other nodes, such as "Static members".
  /// </summary>
  public interface IValueGroup : IValueEntity
  {
    /// <summary>Shown above the values rather than among them.</summary>
    bool IsTop { get; }
  }
}
