// Stands in for the host platform's proxy of the main window of some UI toolkit.
namespace JetBrains.UI.Common.Controls;

public interface IMainWindowProxy
{
}
