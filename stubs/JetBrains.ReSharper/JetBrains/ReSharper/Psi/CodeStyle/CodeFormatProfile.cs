// Stands in for the IDE's formatting profiles.

namespace JetBrains.ReSharper.Psi.CodeStyle;

public enum CodeFormatProfile
{
  DEFAULT,
}
