using System.Threading.Tasks;

namespace Mono.Debugging.ExternalProviders
{
  /// <summary>
  /// Hands the debugger the solution's build outputs, which the IDE gathers asynchronously.
  /// </summary>
  public interface IOutputAssembliesProvider
  {
    Task<IOutputAssembliesInfo> GetOutputAssemblies();

    /// <summary>
    /// The outputs if they are already known, else null.
    /// </summary>
    IOutputAssembliesInfo GetOutputAssembliesSync();
  }
}
