/*
 * Extra facts about a syntax node: its identifier and modifier flags, plus a count of flags.
 */
namespace JetBrains.Rider.Model
{
  public sealed record RdRoslynSyntaxNodeAdditionalDataFrontend(string Identifier, bool IsPublic, bool IsPrivate, bool IsProtected, bool IsInternal,
    bool IsAbstract, bool IsVirtual, bool IsStatic, bool IsReadonly, bool IsGetter, bool IsSetter, int NumberOfFlags);
}
