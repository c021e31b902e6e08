/*
 * Settable switches for printing type names: namespace qualification, assembly qualification and
 * type aliases.
 */
namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public interface ITypeFormattingOptions
  {
    bool FullyQualifiedNames { get; set; }
    bool AssemblyQualification { get; set; }
    bool UseTypeAliases { get; set; }
  }
}
