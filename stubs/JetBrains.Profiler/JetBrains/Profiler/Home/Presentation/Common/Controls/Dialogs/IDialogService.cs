// Stands in for the profiler home's dialog service.
namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs
{
  public interface IDialogService
  {
  }
}
