// Stands in for the profiler home's dialog service.
using System.Threading.Tasks;

namespace JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs
{
  public interface IDialogService
  {
    Task<bool> ShowMessageDialog(string message, string caption, MessageBoxOptions options, object owner = null);
  }
}
