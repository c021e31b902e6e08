// Stands in for the IDE's provider of a navigation from the editor's context.
using JetBrains.Application.DataContext;

namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public interface IContextNavigationProvider
{
  bool IsAvailable(IDataContext context);

  void Execute(IDataContext context);
}
