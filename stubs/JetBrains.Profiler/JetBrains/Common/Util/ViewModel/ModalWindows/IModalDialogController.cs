// Stands in for the profiler libraries' controller that shows modal windows.
using System.Threading.Tasks;
using JetBrains.Application.UI.UIAutomation;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.ViewModel.ModalWindows
{
  public interface IModalDialogController
  {
    void ShowDialog(LifetimeDefinition lifetimeDef, IModalWindowViewModel viewModel, ControlWrapper sender = null);
    void ShowDialog(IModalWindowViewModel viewModel, ControlWrapper sender = null);
    void ShowDialog(IModalWindowViewModel windowController, object viewModel, ControlWrapper sender = null);
    Task ShowDialogAsync(IModalWindowViewModel viewModel, ControlWrapper sender = null);
    Task ShowDialogAsync(IModalWindowViewModel windowController, object viewModel, ControlWrapper sender = null);
  }
}
