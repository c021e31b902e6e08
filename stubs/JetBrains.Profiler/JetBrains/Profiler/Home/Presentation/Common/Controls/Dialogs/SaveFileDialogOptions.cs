// Stands in for the profiler home's options of a save file dialog.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

public class SaveFileDialogOptions
{
}
