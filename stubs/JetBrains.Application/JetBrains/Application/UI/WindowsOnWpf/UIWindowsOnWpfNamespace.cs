// Stands in for the host platform's WPF windows namespace, which part 015's filters panel imports without taking a type from it.
namespace JetBrains.Application.UI.WindowsOnWpf
{
  public static class UIWindowsOnWpfNamespace
  {
  }
}
