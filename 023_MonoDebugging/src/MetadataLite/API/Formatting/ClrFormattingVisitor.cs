/*
 * Formats a class-like type as its bare CLR full or short name, as the options select; generic
 * arguments are ignored and no alias or assembly prefix is added.
 */
using System.Text;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public class ClrFormattingVisitor : TypeFormattingVisitorBase
  {
    public ClrFormattingVisitor(ITypeFormattingOptions options) : base(options)
    {
    }

    protected override string VisitClass(IMetadataTypeLite classType, IMetadataTypeLite[] genericArguments)
    {
      var sb = new StringBuilder();

      sb.Append(Options.FullyQualifiedNames ? classType.FullName : classType.ShortName);

      return sb.ToString();
    }
  }
}
