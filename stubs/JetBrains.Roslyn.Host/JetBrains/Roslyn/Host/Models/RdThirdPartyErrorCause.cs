// Stands in for the Roslyn worker's model: why a third-party analyzer or generator failed.
namespace JetBrains.Roslyn.Host.Models;

public enum RdThirdPartyErrorCause
{
  AssemblyLoading,
  ProviderInstantiation
}
