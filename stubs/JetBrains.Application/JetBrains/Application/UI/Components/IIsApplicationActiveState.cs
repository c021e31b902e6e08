// Stands in for the host platform's tracker of whether the application window is active.
namespace JetBrains.Application.UI.Components;

public interface IIsApplicationActiveState
{
}
