// Stands in for the IDE's search that a context navigation runs from the editor's context.
using JetBrains.Application.DataContext;

namespace JetBrains.ReSharper.Feature.Services.Navigation;

public interface IContextSearch
{
  bool IsAvailable(IDataContext context);

  bool IsContextApplicable(IDataContext context);
}
