// Shows the coverage dialogs and windows of the host.
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.dotCover.ViewModels.Interface.Dialogs
{
  /// <summary>
  /// Every call that returns a DotCoverDialogResult reports how the user closed the dialog.
  /// </summary>
  public interface IDotCoverDialogService
  {
    /// <summary>
    /// Shows the view model as a dialog and returns how it was closed.
    /// </summary>
    DotCoverDialogResult ShowDialog(IDialogViewModel viewModel);

    /// <summary>
    /// Returns no result.
    /// </summary>
    void ShowWindow(IDialogViewModel viewModel);

    /// <summary>
    /// The chosen file comes back through filePath, so a caller reads it together with the returned
    /// result.
    /// </summary>
    DotCoverDialogResult ShowOpenFileDialog(string title, IReadOnlyList<FileTypeFilter> filters, FileSystemPath initialDirectory, out FileSystemPath filePath);

    /// <summary>
    /// Works like the open dialog, but the file is chosen for saving.
    /// </summary>
    DotCoverDialogResult ShowSaveFileDialog(string title, IReadOnlyList<FileTypeFilter> filters, FileSystemPath initialDirectory, out FileSystemPath filePath);

    /// <summary>
    /// The chosen folder comes back through directoryPath.
    /// </summary>
    DotCoverDialogResult ShowChooseDirectoryDialog(string title, FileSystemPath initialDirectory, out FileSystemPath directoryPath);
  }
}
