// Stands in for the IDE's result of resolving a reference: the element it names, if found.

namespace JetBrains.ReSharper.Psi.Resolve;

public sealed record ResolveResultWithInfo(IDeclaredElement? DeclaredElement);
