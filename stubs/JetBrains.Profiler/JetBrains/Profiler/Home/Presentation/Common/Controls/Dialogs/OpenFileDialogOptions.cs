// Stands in for the profiler home's options of an open file dialog.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

public class OpenFileDialogOptions
{
}
