// Stands in for the namespace JetBrains.Platform.RdFramework.Dispatcher, which the coverage plug-in imports without taking a type from it.

namespace JetBrains.Platform.RdFramework.Dispatcher;

public static class RdFrameworkDispatcherNamespace
{
}
