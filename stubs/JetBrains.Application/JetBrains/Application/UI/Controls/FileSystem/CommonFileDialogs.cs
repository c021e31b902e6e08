// Stands in for the host platform's file and folder pickers; the frontend here types paths instead.
namespace JetBrains.Application.UI.Controls.FileSystem;

[ShellComponent]
public class CommonFileDialogs : ICommonFileDialogs
{
}
