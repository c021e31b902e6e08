// Stands in for the host platform's host parameters namespace, which programs import.
namespace JetBrains.Application.Environment.HostParameters;

internal static class NamespaceAnchor
{
}
