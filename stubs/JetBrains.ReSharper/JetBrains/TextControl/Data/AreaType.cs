// Stands in for the IDE's part of the editor a highlighter covers.

namespace JetBrains.TextControl.Data;

public enum AreaType
{
  ALL,
  EXACT_RANGE,
  LINE
}
