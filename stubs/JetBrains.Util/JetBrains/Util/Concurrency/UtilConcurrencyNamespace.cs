// Stands in for the platform's concurrency namespace, which the coverage plug-in imports without taking a type from it.

namespace JetBrains.Util.Concurrency;

public static class UtilConcurrencyNamespace
{
}
