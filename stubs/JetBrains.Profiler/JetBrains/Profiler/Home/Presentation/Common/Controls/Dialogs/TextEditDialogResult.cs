// Stands in for the profiler home's answer of a text edit dialog.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

public class TextEditDialogResult
{
}
