// Stands in for the UI framework's list view: an Avalonia list box.
using Avalonia.Controls;

namespace JetBrains.UI.Avalonia.Controls.Lists
{
  public class ListView : ListBox
  {
  }
}
