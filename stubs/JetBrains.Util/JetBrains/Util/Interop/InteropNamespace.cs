// Stands in for the utility library's interop namespace, which parts import without taking a type from it.

namespace JetBrains.Util.Interop;

public static class InteropNamespace
{
}
