// Stands in for a namespace of the host platform that the monitoring counters options page imports without taking a type from it.
namespace JetBrains.Application.UI.Options.Localization
{
  internal static class NamespaceAnchor
  {
  }
}
