// Stands in for the coverage engine's namespace JetBrains.dotCover.Shared.Util, which the plug-in imports without taking a type from it.

namespace JetBrains.dotCover.Shared.Util;

public static class SharedUtilNamespace
{
}
