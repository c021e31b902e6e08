// Stands in for the IDE's code element named by kind and fully qualified name (a type's name is namespace-qualified, nested types joined by '+').

namespace JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;

public sealed record Element(ElementKind Kind, string Fqn, string? Signature)
{
  public Element(ElementKind kind, string fqn) : this(kind, fqn, null)
  {
  }
}
