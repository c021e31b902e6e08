// Stands in for the IDE's file dialogs, which its frontend shows; each returns null when the user cancels.
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.Application.UI.Controls.FileSystem;

public interface ICommonFileDialogs
{
  FileSystemPath? BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null);

  /// <summary>
  /// Default bodies answer null, as a cancelled dialog would, unless overridden; the platform's own
  /// implementations show a window.
  /// </summary>
  FileSystemPath? BrowseForFolder(string title = "Select Folder", FileSystemPath? initialFolder = null, IWindowOwner? windowOwner = null) => null;

  IEnumerable<string>? BrowseForFoldersWithMultiselect(string title = "Select Folders", FileSystemPath? initialFolder = null, IWindowOwner? windowOwner = null) => null;

  ICollection<FileSystemPath>? BrowseForOpenMultipleFiles(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null) => null;

  FileSystemPath? BrowseForSaveFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null, string? fileName = null) => null;
}
