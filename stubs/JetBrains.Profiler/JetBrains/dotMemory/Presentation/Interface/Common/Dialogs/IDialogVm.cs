// Stands in for the memory profiler's view model of a dialog: the result it asks to close with.
namespace JetBrains.dotMemory.Presentation.Interface.Common.Dialogs;

public interface IDialogVm
{
  JetBrains.DataFlow.IProperty<DialogResult> DialogResultChangeRequested { get; }
}
