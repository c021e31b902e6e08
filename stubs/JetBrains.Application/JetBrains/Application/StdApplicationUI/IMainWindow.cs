// Stands in for the host platform's main window of the application.
namespace JetBrains.Application.StdApplicationUI;

public interface IMainWindow
{
}
