// What coverage highlighting draws in the editor: gutter markers, line backgrounds or both.
namespace JetBrains.dotCover.Model.Interface.Highlighting
{
  public enum HighlightingMode
  {
    OnlyMarkers,
    OnlyFullLine,
    MarkersAndFullLine
  }
}
