/*
 * Plain settable flags for type formatting; all of them start as false.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public class TypeFormattingOptions : ITypeFormattingOptions
  {
    public bool FullyQualifiedNames { get; set; }
    public bool AssemblyQualification { get; set; }
    public bool UseTypeAliases { get; set; }
  }
}
