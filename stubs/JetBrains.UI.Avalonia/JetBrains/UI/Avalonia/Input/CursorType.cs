// Stands in for the UI framework's offscreen cursor kinds, one per Avalonia standard cursor.
namespace JetBrains.UI.Avalonia.Input
{
  public enum CursorType
  {
    DefaultArrow,
    Hand,
    Ibeam,
    Wait,
    Cross,
    SizeAll,
    SizeWestEast,
    SizeNorthSouth,
    Other
  }
}
