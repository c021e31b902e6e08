// Stands in for the coverage engine's view model extensions namespace, which the plug-in imports without taking a type from it.

namespace JetBrains.dotCover.ViewModels.Interface.Extensions;

public static class ViewModelsExtensionsNamespace
{
}
