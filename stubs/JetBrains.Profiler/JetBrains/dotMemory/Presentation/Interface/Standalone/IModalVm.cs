// Stands in for the memory profiler's view model of a modal window.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone;

public interface IModalVm
{
  string Title { get; }

  event System.EventHandler Closed;

  void TryClose();
}
