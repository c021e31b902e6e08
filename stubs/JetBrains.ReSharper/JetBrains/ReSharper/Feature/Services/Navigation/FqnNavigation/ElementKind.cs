// Stands in for the IDE's kind of code element named by a fully qualified name.

namespace JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;

public enum ElementKind
{
  Type,
  Method
}
