/*
 * Default formatting for type shapes that wrap another type (arrays, pointers, by-ref and nullable
 * types), built around the recursively formatted inner type. Enums are routed to the subclass's
 * class formatting, and other types print their short or full name.
 */
using System;
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public abstract class TypeFormattingVisitorBase : MetadataTypeLiteVisitor<string>
  {
    [NotNull]
    public ITypeFormattingOptions Options { get; }

    protected TypeFormattingVisitorBase([NotNull] ITypeFormattingOptions options)
    {
      this.Options = options;
    }

    protected override string VisitArray(IMetadataTypeLite elementType, int rank)
    {
      // Rank 1 gives no commas, "T[]", and rank 3 gives "T[,,]"; a rank below 1 makes the string
      // constructor throw.
      var comaInsert = new string(',' , rank - 1);
      var elementPresentation = this.Visit(elementType);
      return $"{elementPresentation}[{comaInsert}]";
    }

    protected override string VisitPointer(IMetadataTypeLite underlyingType)
    {
      var presentation = Visit(underlyingType);
      return $"{presentation}*";
    }

    protected override string VisitByRef(IMetadataTypeLite underlyingType)
    {
      var presentation = Visit(underlyingType);
      return $"{presentation}&";
    }

    protected override string VisitEnum(IMetadataTypeLite enumType) => VisitClass(enumType, enumType.GenericArguments);

    protected override string VisitNullable(IMetadataTypeLite nullableType, IMetadataTypeLite underlyingType) => $"{Visit(underlyingType)}?";

    protected override string VisitOther(IMetadataTypeLite type)
    {
      if (!Options.FullyQualifiedNames)
        return type.ShortName;
      return type.FullName;
    }

    /// <summary>
    /// Cuts at the first backtick, so "List`1" becomes "List"; a backtick at index 0 leaves the
    /// name unchanged.
    /// </summary>
    protected static string TrimApostrophe(string name)
    {
      var backtickIndex = name.IndexOf('`');
      if (backtickIndex > 0)
        return name.Substring(0, backtickIndex);

      return name;
    }
  }
}
