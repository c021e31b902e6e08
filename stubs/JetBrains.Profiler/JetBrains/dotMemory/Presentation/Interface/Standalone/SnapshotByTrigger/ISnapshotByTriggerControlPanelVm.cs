// Stands in for the memory profiler's dialog that takes snapshots by a trigger.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone.SnapshotByTrigger;

public interface ISnapshotByTriggerControlPanelVm : JetBrains.dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm
{
}
