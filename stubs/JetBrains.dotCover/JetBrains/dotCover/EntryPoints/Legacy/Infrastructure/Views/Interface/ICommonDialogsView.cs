// Stands in for the coverage engine's view of the IDE's common dialogs: questions, errors and the save-file dialog.
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.Infrastructure.Views.Interface;

public interface ICommonDialogsView
{
  bool ShowYesNoDialog(string message);

  void ShowErrorDialog(string errorMessage);

  /// <summary>Empty when the user cancels.</summary>
  FileSystemPath ShowSaveFileDialog(string title, FileSystemPath initDirectory, string initFilename, string presentName, string defaultExtension);
}
