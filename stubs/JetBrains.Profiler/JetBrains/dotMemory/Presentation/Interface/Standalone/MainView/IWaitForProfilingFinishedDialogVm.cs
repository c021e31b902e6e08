// Stands in for the memory profiler's dialog waiting for a profiling session to end.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone.MainView;

public interface IWaitForProfilingFinishedDialogVm : JetBrains.dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm
{
}
