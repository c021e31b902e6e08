// Stands in for the host platform's logging settings of a host.
namespace JetBrains.Application.Environment;

public struct LogSubconfiguration
{
}
