// Stands in for the memory profiler GUI's clipboard service.
namespace JetBrains.dotMemory.Avalonia.GUI.Common.Services
{
  public interface IDmClipboard
  {
  }
}
