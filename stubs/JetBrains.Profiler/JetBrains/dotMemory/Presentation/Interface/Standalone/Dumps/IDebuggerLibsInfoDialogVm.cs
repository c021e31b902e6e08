// Stands in for the memory profiler's dialog about the debugger libraries a dump needs.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone.Dumps;

public interface IDebuggerLibsInfoDialogVm : JetBrains.dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm
{
}
