// Stands in for the memory profiler's GUI library: the modal window the IDE shows a profiler dialog in.
using Avalonia.Controls;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DotMemory.Rider.GUI.Views.UserDialogs
{
  /// <summary>A dialog of the profiler shown by the IDE as a modal window: it shows the dialog's view model, and its lifetime ends when it is closed.</summary>
  public class RiderUserModalWindow : RemoteWindowControl
  {
    public RiderUserModalWindow(object viewModel, string title) : base(title, null, true, WindowType.Dialog, true, Lifetime.Eternal)
    {
      DataContext = viewModel;
      Content = new ContentControl { Content = viewModel };
    }
  }
}
