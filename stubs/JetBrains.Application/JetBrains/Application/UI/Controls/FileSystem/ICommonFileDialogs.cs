// Stands in for the host platform's file and folder pickers.
namespace JetBrains.Application.UI.Controls.FileSystem;

public interface ICommonFileDialogs
{
}
