/*
 * Adds method-level options to the type options; by default type and method are joined with "."
 * and parameters are included.
 */
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  internal class MethodFormattingOptions : TypeFormattingOptions, IMethodFormattingOptions
  {
    public bool IgnoreGenericSubstitution { get; set; }
    public bool IgnoreParameters { get; set; }
    public string TypeMethodSeparator { get; set; } = ".";
    public string ArgumentsSeparator { get; set; } = " ,";
  }
}
