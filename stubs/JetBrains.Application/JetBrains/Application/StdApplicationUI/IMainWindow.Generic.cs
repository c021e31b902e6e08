// Stands in for the host platform's main window in one UI toolkit's window type: the primary, active and top-level windows.
using JetBrains.DataFlow;

namespace JetBrains.Application.StdApplicationUI;

public interface IMainWindow<TWindow> : IMainWindow
{
  IProperty<TWindow> PrimaryWindow { get; }

  IProperty<TWindow> ActiveWindow { get; }

  ICollectionEvents<TWindow> TopLevelWindows { get; }
}
