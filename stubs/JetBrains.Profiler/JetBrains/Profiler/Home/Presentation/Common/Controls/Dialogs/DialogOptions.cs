// Stands in for the profiler home's options of a dialog window.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

public class DialogOptions
{
}
