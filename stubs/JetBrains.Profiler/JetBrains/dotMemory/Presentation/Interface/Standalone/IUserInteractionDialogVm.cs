// Stands in for the memory profiler's view model of a dialog asking the user to confirm.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone;

public interface IUserInteractionDialogVm
{
  string Title { get; }

  bool Confirmed { get; }
}
