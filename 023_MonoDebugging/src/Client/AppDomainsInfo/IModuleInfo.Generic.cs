namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// A module info of an engine whose runtime module handle is <typeparamref name="TModule"/>.
  /// </summary>
  public interface IModuleInfo<out TModule> : IModuleInfo
  {
    TModule Module { get; }
  }
}
