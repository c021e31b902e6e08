/*
 * Access flags that follow the CLI visibility levels: private, public, family, assembly and their
 * two combinations.
 */
namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataVisibilityFlagsOwner
  {
    bool IsPrivate { get; }
    bool IsPublic { get; }
    bool IsFamily { get; }
    bool IsFamilyAndAssembly { get; }
    bool IsFamilyOrAssembly { get; }
    bool IsAssembly { get; }
  }
}
