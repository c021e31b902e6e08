// Stands in for the profiler home's buttons of a message dialog.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

[System.Flags]
public enum MessageBoxOptions
{
  Ok = 0,
  OkCancel = 1,
  YesNo = 2
}
