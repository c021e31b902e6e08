// Stands in for the profiler libraries' view model of a modal window.
namespace JetBrains.Common.Util.ViewModel.ModalWindows
{
  public interface IModalWindowViewModel
  {
  }
}
