// Stands in for the memory profiler's result of a dialog.
namespace JetBrains.dotMemory.Presentation.Interface.Common.Dialogs;

public enum DialogResult
{
  Default,
  Ok,
  Cancel
}
