// Stands in for the memory profiler's service that asks the user through dialogs.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone;

public interface IUserInteraction
{
}
