// Stands in for the coverage engine's namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface, which the plug-in imports without taking a type from it.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface;

public static class UnitTestingModelInterfaceNamespace
{
}
