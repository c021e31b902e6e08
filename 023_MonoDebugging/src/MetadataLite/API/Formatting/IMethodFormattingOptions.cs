/*
 * Adds method-printing switches to type formatting: whether to skip generic substitution or
 * parameters, and which separators to use.
 */
namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public interface IMethodFormattingOptions : ITypeFormattingOptions
  {
    bool IgnoreGenericSubstitution { get; set; }
    bool IgnoreParameters { get; set; }

    /// <summary>
    /// ClassName::Method
    /// </summary>
    string TypeMethodSeparator { get; set; }

    string ArgumentsSeparator { get; set; }

  }
}
