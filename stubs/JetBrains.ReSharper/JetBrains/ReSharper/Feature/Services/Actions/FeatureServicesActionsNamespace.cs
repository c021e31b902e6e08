// Stands in for the IDE's feature actions namespace, which the entry points import without taking a type from it.

namespace JetBrains.ReSharper.Feature.Services.Actions;

public static class FeatureServicesActionsNamespace
{
}
