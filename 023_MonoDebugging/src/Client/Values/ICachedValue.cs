namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A value entity that keeps what it fetched; ResetCache makes it fetch again.
  /// </summary>
  public interface ICachedValue
  {
    void ResetCache();
  }
}
