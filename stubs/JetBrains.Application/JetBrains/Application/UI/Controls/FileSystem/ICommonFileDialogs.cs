// Stands in for the IDE's file dialogs, which its frontend shows; each returns null when the user cancels.
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.Application.UI.Controls.FileSystem;

public interface ICommonFileDialogs
{
  FileSystemPath? BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null);
}
