/*
 * Formats types for stack traces: either the short name only, or the full name with nested types
 * joined to their declaring type by "."; type arguments of a class are not printed.
 */
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public class StackTraceFormattingVisitor : TypeFormattingVisitorBase
  {
    private readonly bool useShortName;

    public StackTraceFormattingVisitor(bool useShortName)
      : base(new TypeFormattingOptions())
    {
      this.useShortName = useShortName;
    }

    protected override string VisitClass(IMetadataTypeLite classType, [NotNull] IMetadataTypeLite[] genericArguments)
    {
      var stringBuilder = new StringBuilder();
      if (useShortName)
      {
        stringBuilder.Append(classType.ShortName ?? "");
      }
      else
      {
        var nested = classType.DeclaringType;
        if (nested != null)
        {
          // The declaring type is rebuilt from the leading type arguments it owns and formatted
          // through Visit, so deeper nesting recurses the same way.
          var parentTypeArguments = genericArguments.Take(nested.GenericParameterCount).ToArray();
          var parentPresentation = Visit(nested.MakeGenericType(parentTypeArguments));

          stringBuilder.Append(parentPresentation + "." + classType.ShortName);
        }
        else
        {
          stringBuilder.Append(useShortName ? classType.ShortName : classType.FullName);
        }
      }

      return stringBuilder.ToString();
    }
  }
}
