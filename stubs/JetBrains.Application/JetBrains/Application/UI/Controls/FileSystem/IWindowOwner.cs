// Stands in for the IDE's owner window of a dialog.
namespace JetBrains.Application.UI.Controls.FileSystem;

public interface IWindowOwner
{
}
