// Stands in for the profiler libraries' popup menu filter that shows at most a number of items, then an item telling there are more.
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Lifetimes;

namespace JetBrains.Common.UI.WPF.Controls;

public sealed class FixedSizeViewport
{
  private FixedSizeViewport(int size, JetPopupMenuItem etcItem)
  {
    Size = size;
    EtcItem = etcItem;
  }

  public int Size { get; }

  public JetPopupMenuItem EtcItem { get; }

  public static FixedSizeViewport CreateFilter(Lifetime lifetime, int size, JetPopupMenuItem etcItem) => new(size, etcItem);
}
