/*
 * No-op dotCover dialog service registered as a shell component. Each dialog request returns
 * Cancel and sets its out path to null, so callers react as if the user dismissed the dialog;
 * ShowWindow shows nothing.
 */
using System.Collections.Generic;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.dotCover.ViewModels.Interface.Dialogs;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Components
{
  [ShellComponent(Instantiation.DemandAnyThreadUnsafe)]
  public class DummyDialogService : IDotCoverDialogService
  {
    public DotCoverDialogResult ShowDialog(IDialogViewModel videModel)
    {
      return DotCoverDialogResult.Cancel;
    }

    public void ShowWindow(IDialogViewModel viewModel)
    {
      // do nothing
    }

    public DotCoverDialogResult ShowOpenFileDialog(string title, IReadOnlyList<FileTypeFilter> filters, FileSystemPath initialDirectory, out FileSystemPath filePath)
    {
      // The out parameter must be assigned before returning; null goes with the Cancel result to
      // mean no file was chosen.
      filePath = null;
      return DotCoverDialogResult.Cancel;
    }

    public DotCoverDialogResult ShowSaveFileDialog(string title, IReadOnlyList<FileTypeFilter> filters, FileSystemPath initialDirectory, out FileSystemPath filePath)
    {
      filePath = null;
      return DotCoverDialogResult.Cancel;
    }

    public DotCoverDialogResult ShowChooseDirectoryDialog(string title, FileSystemPath initialDirectory, out FileSystemPath directoryPath)
    {
      directoryPath = null;
      return DotCoverDialogResult.Cancel;
    }
  }
}
