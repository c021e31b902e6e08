// Stands in for the IDE's groups of context navigation menu entries.
namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public enum NavigationActionGroup
{
  Other
}
