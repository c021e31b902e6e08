// Stands in for the memory profiler's dialog telling a dump's executable cannot be read.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone.Dumps;

public interface IPortableExeErrorDialogVm : JetBrains.dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm
{
}
