// Stands in for the memory profiler GUI's publisher of its global XAML resources; the stand-in GUI has none.
namespace JetBrains.dotMemory.Avalonia.GUI.Common
{
  public sealed class PublishGlobalXamlResources
  {
  }
}
