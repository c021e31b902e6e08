// Stands in for the profiler home's page of a wizard dialog.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;

public interface IWizardPage
{
}
