// Stands in for the IDE's host that shows a context navigation's results.
namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public interface INavigationExecutionHost
{
}
