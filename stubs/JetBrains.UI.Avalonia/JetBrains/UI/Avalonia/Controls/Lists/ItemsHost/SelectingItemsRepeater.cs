// Stands in for the UI framework's items host of a list view: a panel whose children are the realized items.
using Avalonia.Controls;

namespace JetBrains.UI.Avalonia.Controls.Lists.ItemsHost
{
  public class SelectingItemsRepeater : StackPanel
  {
    public Control GetElementAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;
  }
}
