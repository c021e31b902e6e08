// Stands in for the host platform's action with a checked state.
using JetBrains.Application.DataContext;

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface ICheckableAction
{
  bool Update(IDataContext context, CheckedActionPresentation presentation);

  void Execute(IDataContext context);
}
