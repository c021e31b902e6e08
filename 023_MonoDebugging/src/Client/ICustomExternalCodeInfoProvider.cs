using JetBrains.Annotations;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.Client {
  /// <summary>
  /// Unsure leaves the decision to other providers or defaults.
  /// </summary>
  public enum ExternalCodeInfo {
    UserCode,
    ExternalCode,
    Unsure
  }

  /// <summary>
  /// Can be implemented by 3rd party tool
  /// </summary>
  public interface ICustomExternalCodeInfoProvider {
    /// <value>
    /// The larger this value, the earlier the provider applied
    /// </value>
    [PublicAPI]
    int Priority { get; }
    
    /// <summary>
    /// Is used during loading symbols info to mark some assemlbies.
    /// </summary>
    [PublicAPI]
    ExternalCodeInfo GetExternalCodeInfo([NotNull] AssemblyNameInfo assemblyNameInfo);
  }
}
