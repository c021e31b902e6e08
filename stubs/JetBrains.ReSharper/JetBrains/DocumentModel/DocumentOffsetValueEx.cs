// Stands in for the IDE's document offset read from a range's ends: the stand-in's DocumentRange keeps its ends as plain offsets.

namespace JetBrains.DocumentModel;

public static class DocumentOffsetValueEx
{
  extension(int offset)
  {
    /// <summary>The offset itself, as the IDE's DocumentOffset.Offset gives it.</summary>
    public int Offset => offset;
  }
}
