// Stands in for a declaration node's name and modifiers as the worker sends them.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdRoslynSyntaxNodeAdditionalDataBackend(string Identifier, bool IsPublic, bool IsPrivate, bool IsProtected, bool IsInternal,
  bool IsAbstract, bool IsVirtual, bool IsStatic, bool IsReadonly, bool IsGetter, bool IsSetter, int NumberOfFlags);
