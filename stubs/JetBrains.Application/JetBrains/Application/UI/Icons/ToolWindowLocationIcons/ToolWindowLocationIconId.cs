// Stands in for the host platform's icon of a tool window, drawn where that tool window sits.
using JetBrains.UI.Icons;

namespace JetBrains.Application.UI.Icons.ToolWindowLocationIcons;

public sealed class ToolWindowLocationIconId : IconId
{
  public ToolWindowLocationIconId(string toolWindowId) : base("toolwindow:" + toolWindowId) => ToolWindowId = toolWindowId;

  public string ToolWindowId { get; }
}
