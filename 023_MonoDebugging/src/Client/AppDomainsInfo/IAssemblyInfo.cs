namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// A loaded assembly of an engine with assembly handle <typeparamref name="TAssembly"/> and module handle
  /// <typeparamref name="TModule"/>; its modules are reached through the engine's own class.
  /// </summary>
  public interface IAssemblyInfo<out TAssembly, out TModule>
  {
  }
}
