// Stands in for the memory profiler's answer of the user to a dialog.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone;

public enum InteractionResult
{
  Yes,
  No
}
