/*
 * Turns metadata methods and types into display strings. FormatCSharp and FormatMonoCLR differ
 * only in their options and in the type formatter they pass to FormatInternal. FormatInternal
 * writes the owner type, a separator, the method name, optional generic arguments and an optional
 * parameter list. FormatAsStackTrace builds a similar string itself with the stack-trace visitor.
 * The type-level extensions each create a visitor and let it walk the type.
 */
using System;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public static class MetadataMethodTypeLiteFormattingEx
  {
    /// <summary>
    /// Overwrites ArgumentsSeparator with ", " on the caller's options object, so that change
    /// outlives this call.
    /// </summary>
    [Pure]
    public static string FormatCSharp([NotNull] this IMetadataMethodLite method, [NotNull] IMethodFormattingOptions options)
    {
      options.ArgumentsSeparator = ", ";

      return method.FormatInternal(options, (x, opts) => x.FormatCSharp(opts));
    }

    /// <summary>
    /// For a method Bar of NS.Foo taking int and string, this gives "NS.Foo:Bar (int,string)", with
    /// each type formatted by the Mono runtime visitor.
    /// </summary>
    public static string FormatMonoCLR(this IMetadataMethodLite method)
    {
      var options = new MethodFormattingOptions
                    {
                      IgnoreParameters = false,
                      IgnoreGenericSubstitution = false,
                      FullyQualifiedNames = true,
                      ArgumentsSeparator = ",",
                      TypeMethodSeparator = ":",
                      UseTypeAliases = true
                    };
      return method.FormatInternal(options, MonoRuntimeTypeFormattingVisitor.Format);
    }

    /// <summary>
    /// With IgnoreGenericSubstitution, both the owner type and the method's generic arguments come
    /// from their generic definitions, so the definition's generic parameters appear instead of
    /// substituted types; parameter types are taken from method.Parameters as they are.
    /// </summary>
    [NotNull, Pure]
    public static string FormatInternal([NotNull] this IMetadataMethodLite method, [NotNull] IMethodFormattingOptions options,
      [NotNull] Func<IMetadataTypeLite, ITypeFormattingOptions, string> typeFormatter)
    {
      var stringBuilder = new StringBuilder();

      var ownerType = options.IgnoreGenericSubstitution ? method.OwnerType.GetGenericTypeDefinition() : method.OwnerType;
      var presentationData = typeFormatter(ownerType, options);

      stringBuilder.Append(presentationData);
      stringBuilder.Append(options.TypeMethodSeparator + method.Name);

      if (method.IsGenericMethod)
      {
        Final(options.IgnoreGenericSubstitution ? method.GetGenericDefinition().GenericArguments : method.GenericArguments);
      }

      if (options.IgnoreParameters)
        return stringBuilder.ToString();

      stringBuilder.Append(" (");
      stringBuilder.AppendDelimited(method.Parameters, x => typeFormatter(x.Type, options), options.ArgumentsSeparator);
      stringBuilder.Append(")");
      return stringBuilder.ToString();

      // Generic arguments are joined with ", " whatever ArgumentsSeparator holds.
      void Final(IMetadataTypeLite[] genericParameters)
      {
        stringBuilder.Append("<");
        stringBuilder.AppendDelimited(genericParameters, x => typeFormatter(x, options), ", ");
        stringBuilder.Append(">");
      }
    }

    /// <summary>
    /// TypeMethodSeparator stays at its default "." and IgnoreParameters stays false, and generic
    /// definitions are always used. Generic arguments go in square brackets joined by ",", and each
    /// parameter shows its short type name, a space and its name.
    /// </summary>
    [NotNull, Pure]
    public static string FormatAsStackTrace([NotNull] this IMetadataMethodLite method)
    {
      var options = new MethodFormattingOptions
                    {
                      UseTypeAliases = true,
                      IgnoreGenericSubstitution = true,
                      FullyQualifiedNames = true
                    };
      var stringBuilder = new StringBuilder();

      void AddGenericParametersPresentationIfNeeded(IMetadataTypeLite[] genericParameters)
      {
        stringBuilder.Append("[");
        stringBuilder.AppendDelimited(genericParameters, x => x.FormatForStackTrace(false), ",");
        stringBuilder.Append("]");
      }

      var ownerType = options.IgnoreGenericSubstitution ? method.OwnerType.GetGenericTypeDefinition() : method.OwnerType;
      var presentationData = ownerType.FormatForStackTrace(false);

      stringBuilder.Append(presentationData);
      stringBuilder.Append(options.TypeMethodSeparator + method.Name);

      if (method.IsGenericMethod)
      {
        AddGenericParametersPresentationIfNeeded(options.IgnoreGenericSubstitution ? method.GetGenericDefinition().GenericArguments : method.GenericArguments);
      }

      if (options.IgnoreParameters)
        return stringBuilder.ToString();

      stringBuilder.Append("(");
      stringBuilder.AppendDelimited(method.Parameters.Select(x => x.Type.FormatForStackTrace(true) + " " + x.Name).ToArray(), ", ");
      stringBuilder.Append(")");
      return stringBuilder.ToString();
    }
  }

  public static class MetadataTypeLiteFormattingEx
  {
    [Pure]
    public static string FormatClr(this IMetadataTypeLite type, [NotNull] ITypeFormattingOptions options)
    {
      var visitor = new ClrFormattingVisitor(options);
      return visitor.Visit(type);
    }

    [Pure]
    public static string FormatCSharp(this IMetadataTypeLite type, [NotNull] ITypeFormattingOptions options)
    {
      var visitor = new CSharpFormattingVisitor(options);
      return visitor.Visit(type);
    }

    /// <summary>
    /// With useShortNames the visitor prints only short names, which FormatAsStackTrace uses for
    /// parameter types.
    /// </summary>
    [Pure]
    public static string FormatForStackTrace(this IMetadataTypeLite type, bool useShortNames)
    {
      return new StackTraceFormattingVisitor(useShortNames).Visit(type);
    }
  }
}
