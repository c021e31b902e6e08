// Stands in for the IDE's "open in" group of context navigation actions.
namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public class ContextNavigateOpenInGroup
{
}
