/*
 * Formats types as the Mono runtime names them in signatures: nested types joined with "/",
 * generic arity kept after a backtick, type arguments in angle brackets, and C# aliases mapped to
 * runtime names. Instances are built only through the static Format, which FormatMonoCLR passes in
 * as its type formatter.
 */
using System;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public class MonoRuntimeTypeFormattingVisitor : TypeFormattingVisitorBase
  {
    private MonoRuntimeTypeFormattingVisitor([NotNull] ITypeFormattingOptions options)
      : base(options)
    {
    }

    /// <summary>
    /// The leading arguments belong to the declaring type. For Outer&lt;T&gt;.Inner&lt;U&gt; with
    /// [int, string], Outer gets [int] and Inner gets [string]. If the names are NS.Outer`1 and
    /// Inner`1, this gives "NS.Outer`1&lt;int&gt;/Inner`1&lt;string&gt;".
    /// </summary>
    protected override string VisitClass(IMetadataTypeLite classType, IMetadataTypeLite[] genericArguments)
    {
      if (FindAlias(classType, out var alias))
        return alias;

      var stringBuilder = new StringBuilder();
      var nested = classType.DeclaringType;
      var typeArguments = genericArguments;

      if (nested != null)
      {
        typeArguments = genericArguments.Skip(nested.GenericParameterCount).ToArray();

        var parentTypeArguments = genericArguments.Take(nested.GenericParameterCount).ToArray();
        var parentPresentation = VisitClass(nested, parentTypeArguments);

        stringBuilder.Append(parentPresentation + "/" + TrimGenericTypeIfNeeded(classType.ShortName, classType));
      }
      else
      {
        stringBuilder.Append(TrimGenericTypeIfNeeded(classType.FullName, classType));
      }

      if (typeArguments.Length != 0)
      {
        stringBuilder.Append("<");
        var args = typeArguments.Select(Visit);
        stringBuilder.Append(string.Join(", ", args));
        stringBuilder.Append(">");
      }

      return stringBuilder.ToString();
    }

    /// <summary>
    /// C# aliases are reused except float, short and ushort, which become single, int16 and uint16.
    /// When no C# alias is found, corlib IntPtr and UIntPtr still get intptr and uintptr.
    /// </summary>
    private static bool FindAlias(IMetadataTypeLite classType, out string alias)
    {
      var tempAlias = CSharpFormattingVisitor.FindAlias(classType);
      if (tempAlias == null)
      {
        if (classType.IsCorLibType)
          switch (classType.Name)
          {
            case "IntPtr":
              alias = "intptr";
              return true;

            case "UIntPtr":
              alias = "uintptr";
              return true;
          }

        alias = null;
        return false;
      }

      string monoAlias;
      switch (tempAlias)
      {
        case "float":
          monoAlias = "single";
          break;

        case "short":
          monoAlias = "int16";
          break;

        case "ushort":
          monoAlias = "uint16";
          break;

        default:
          monoAlias = tempAlias;
          break;
      }

      alias = monoAlias;

      return true;
    }

    public static string Format(IMetadataTypeLite type, ITypeFormattingOptions options)
    {
      var visitor = new MonoRuntimeTypeFormattingVisitor(options);
      return visitor.Visit(type);
    }

    /// <summary>
    /// Rewrites the number after the backtick to the type's own generic parameter count, its total
    /// minus the declaring type's; a nested type with 2 in total inside one with 1 ends in "`1".
    /// </summary>
    private static string TrimGenericTypeIfNeeded(string name, IMetadataTypeLite type)
    {
      var backtickIndex = name.IndexOf('`');
      if (backtickIndex == -1)
        return name;

      var ownCount = type.GenericParameterCount - (type.DeclaringType?.GenericParameterCount ?? 0);
      return name.Substring(0, backtickIndex + 1) + ownCount;
    }
  }
}
