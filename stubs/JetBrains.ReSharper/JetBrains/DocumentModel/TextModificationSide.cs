// Stands in for the IDE's side that markers at an insertion point stay on.

namespace JetBrains.DocumentModel;

public enum TextModificationSide
{
  RightSide,
}
