/*
 * Registers an IModalDialogController shell component whose three ShowDialog and two
 * ShowDialogAsync overloads all throw NotImplementedException, so no modal window is shown and no
 * Task is returned.
 */
using System.Threading.Tasks;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.UI.UIAutomation;
using JetBrains.Common.UI.Avalonia.Wrappers;
using JetBrains.Common.Util.ViewModel.ModalWindows;
using JetBrains.Lifetimes;

namespace JetBrains.Profilers.Components;

/// <summary>
/// AvaloniaDialogController appears only as a type argument of the second interface; no member here
/// refers to it.
/// </summary>
[ShellComponent]
public class DummyModalDialogController : IModalDialogController, IHideImplementation<AvaloniaDialogController>
{
  /// <summary>
  /// This overload throws before lifetimeDef is touched, so the definition is neither terminated
  /// nor otherwise used.
  /// </summary>
  public void ShowDialog(LifetimeDefinition lifetimeDef, IModalWindowViewModel viewModel, ControlWrapper sender = null)
  {
    throw new System.NotImplementedException();
  }
   
  public void ShowDialog(IModalWindowViewModel viewModel, ControlWrapper sender = null)
  {
    throw new System.NotImplementedException();
  }

  public void ShowDialog(IModalWindowViewModel windowController, object viewModel, ControlWrapper sender = null)
  {
    throw new System.NotImplementedException();
  }

  public Task ShowDialogAsync(IModalWindowViewModel viewModel, ControlWrapper sender = null)
  {
    throw new System.NotImplementedException();
  }

  public Task ShowDialogAsync(IModalWindowViewModel windowController, object viewModel, ControlWrapper sender = null)
  {
    throw new System.NotImplementedException();
  }
}
