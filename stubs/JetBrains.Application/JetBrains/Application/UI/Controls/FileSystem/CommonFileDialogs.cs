// Stands in for the IDE's file dialogs; no frontend shows them here, so each answers as if the user cancelled.
using JetBrains.Util;

namespace JetBrains.Application.UI.Controls.FileSystem;

[ShellComponent]
public class CommonFileDialogs : ICommonFileDialogs
{
  public FileSystemPath? BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null) => null;
}
