// Stands in for the UI framework's offscreen cursor: a cursor with no native handle that only tells its kind.
using Avalonia.Platform;

namespace JetBrains.UI.Avalonia.Input
{
  public sealed class OffscreenCursor : ICursorImpl
  {
    public OffscreenCursor(CursorType cursorType) => CursorType = cursorType;

    public CursorType CursorType { get; }

    public void Dispose()
    {
    }
  }
}
