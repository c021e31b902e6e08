// Stands in for the profiler home's answer of a dialog showing a content.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

public class ContentDialogResult<TContent> where TContent : class
{
}
