namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// A loaded module with the engine's own module object.
  /// </summary>
  public interface IModuleInfo<TModule> : IModuleInfo
  {
    TModule Module { get; }
  }
}
