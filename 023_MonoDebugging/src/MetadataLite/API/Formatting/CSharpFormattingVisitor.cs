/*
 * Renders a metadata type as C#-style source text. The base class's Visit sends class-like types
 * here. VisitClass either returns a keyword alias or builds the name itself, calling Visit again
 * for the declaring type and for each generic argument, so nested and generic parts are formatted
 * with the same options all the way down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public class CSharpFormattingVisitor : TypeFormattingVisitorBase
  {
    /// <summary>
    /// Maps CLR full names to C# keywords; decimal, IntPtr and any other type missing here is
    /// printed by name.
    /// </summary>
    private static readonly Dictionary<string, string> ourPrimitiveTypeAliases = new Dictionary<string, string>
    {
      {"System.Object", "object"},
      {"System.Boolean", "bool"},
      {"System.Void", "void"},
      {"System.Char", "char"},
      {"System.SByte", "sbyte"},
      {"System.Byte", "byte"},
      {"System.Int16", "short"},
      {"System.UInt16", "ushort"},
      {"System.Int32", "int"},
      {"System.UInt32", "uint"},
      {"System.Int64", "long"},
      {"System.UInt64", "ulong"},
      {"System.Single", "float"},
      {"System.Double", "double"},
      {"System.String", "string"},
    };

    public CSharpFormattingVisitor([NotNull] ITypeFormattingOptions options) : base(options)
    {
    }

    protected override string VisitClass(IMetadataTypeLite classType, IMetadataTypeLite[] genericArguments)
    {
      // An alias returns at once, so an aliased type never gets a namespace or assembly prefix.
      if (Options.UseTypeAliases)
      {
        var alias = FindAlias(classType);
        if (alias != null)
          return alias;
      }

      var builder = new StringBuilder();

      var declaringType = classType.DeclaringType;

      var genericArgumentsToProcess = genericArguments;

      if (declaringType != null)
      {
        // The outer type's generic arguments come first. For Outer<T>.Inner<U> closed as [int,
        // string], the declaring type takes the first GenericParameterCount (one) arguments,
        // [int], and is formatted by a recursive Visit; Inner keeps [string].
        genericArgumentsToProcess = genericArguments.Skip(declaringType.GenericParameterCount).ToArray();
        var declaringTypeArguments = genericArguments.Take(declaringType.GenericParameterCount).ToArray();
        var declaringTypeString = Visit(declaringType.MakeGenericType(declaringTypeArguments));

        builder.Append(declaringTypeString + "." + TrimApostrophe(classType.ShortName));
      }
      else
      {
        // The assembly prefix applies only to top-level types and only when full names are
        // requested; a nested type gets it through the recursive Visit of its outermost type.
        if (Options.AssemblyQualification && Options.FullyQualifiedNames)
        {
          var assemblyName = classType.Assembly?.Name;

          if (assemblyName != null)
            builder.Append(assemblyName + ".");
        }

        builder.Append(TrimApostrophe(Options.FullyQualifiedNames ? classType.FullName : classType.ShortName));
      }

      // An empty argument list means no angle brackets at all.
      if (genericArgumentsToProcess.Length != 0)
      {
        builder.Append("<");
        var formattedTypes = genericArgumentsToProcess.Select(Visit);
        builder.Append(string.Join(", ", formattedTypes));
        builder.Append(">");
      }

      return builder.ToString();
    }

    public static string FindAlias(IMetadataTypeLite classType)
    {
      // Returns null for a type outside the core library even if its full name matches, and for
      // any core type without an entry.
      if (classType.IsCorLibType && ourPrimitiveTypeAliases.TryGetValue(classType.FullName, out var alias))
        return alias;

      return null;
    }
  }
}
