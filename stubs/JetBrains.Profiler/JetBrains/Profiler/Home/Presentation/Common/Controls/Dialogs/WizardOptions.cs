// Stands in for the profiler home's options of a wizard dialog.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

public class WizardOptions
{
}
