// Stands in for the memory profiler GUI's data context keys.
using JetBrains.Application.DataContext;

namespace JetBrains.dotMemory.Avalonia.GUI.Common.Services
{
  public static class DmDataConstants
  {
    public static readonly DataConstant<IDmClipboard> Clipboard = new("DotMemoryClipboard");
  }
}
