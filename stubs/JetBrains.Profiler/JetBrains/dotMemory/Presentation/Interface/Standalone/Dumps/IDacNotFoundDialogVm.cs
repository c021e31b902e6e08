// Stands in for the memory profiler's dialog telling the debugger access library of a dump is missing.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone.Dumps;

public interface IDacNotFoundDialogVm : JetBrains.dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm
{
}
