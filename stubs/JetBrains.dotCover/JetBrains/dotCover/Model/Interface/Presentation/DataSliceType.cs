// Stands in for the coverage engine's units the coverage browser counts.

namespace JetBrains.dotCover.Model.Interface.Presentation;

public enum DataSliceType
{
  Statements,
  Methods,
  Types,
  Namespaces
}
