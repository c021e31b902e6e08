/*
 * Provides the common file dialogs by sending each request to the frontend through DialogModel and
 * blocking until it answers. The last-used open and save folders live in settings properties bound
 * for the given lifetime. Each browse call starts from the folder passed in, or else from the
 * stored one, and writes the chosen location back to that setting. The async interface members run
 * the synchronous versions and wrap the result in an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profilers.Settings;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Util;
using ChooseFileType = JetBrains.Application.UI.Controls.FileSystem.ChooseFileType;

namespace JetBrains.Profilers.Components
{
  public class RiderFileDialog : ICommonFileDialogs, IAsyncCommonFileDialogs
  {
    [NotNull] private readonly DialogModel myDialogModel;
    /// <summary>
    /// Both timeouts are TimeSpan.MaxValue, so Sync waits for as long as the dialog stays open.
    /// </summary>
    private readonly RpcTimeouts myEndlessTimeout = new RpcTimeouts(TimeSpan.MaxValue, TimeSpan.MaxValue);
    private readonly IProperty<string> mySaveFolder;
    private readonly IProperty<string> myOpenFolder;

    public RiderFileDialog(Lifetime lifetime, [NotNull] DialogModel dialogModel, ISettingsStore settings)
    {
      myDialogModel = dialogModel ?? throw new ArgumentNullException(nameof(dialogModel));
      // The properties are live-bound to the settings store, so values written here go back to
      // settings for the lifetime's duration.
      myOpenFolder = settings.BindToContextLive(lifetime)
        .GetValueProperty<CommonFileDialogsSettings, string>(lifetime, s => s.OpenFolder);

      mySaveFolder = settings.BindToContextLive(lifetime)
        .GetValueProperty<CommonFileDialogsSettings, string>(lifetime, s => s.SaveFolder);
    }

    public FileSystemPath BrowseForFolder(string title = "Select Folder", FileSystemPath initialFolder = null,
      IWindowOwner windowOwner = null)
    {
      // With no folder passed in, the stored open folder is parsed leniently and used as the
      // start.
      var dialogParams = GetParams(title, ChooseFileType.AllFilesOnly, initialFolder ??
                                                                 FileSystemPath.TryParse(
                                                                   myOpenFolder.Value));

      var resultingFolder = myDialogModel.BrowseForOpenFolder.Sync(dialogParams, myEndlessTimeout);
      var fsPath = FileSystemPath.TryParse(resultingFolder.Path);
      // An empty path returns null and leaves the stored folder unchanged.
      if (fsPath == FileSystemPath.Empty) return null;

      // GetFolderPath stores the parent when the result is not an existing directory.
      myOpenFolder.Value = GetFolderPath(fsPath);
      return FileSystemPath.Parse(resultingFolder.Path);
    }

    [NotNull]
    private static FileDialogParams GetParams([CanBeNull] string windowTitle, IEnumerable<ChooseFileType> filetypes,
      FileSystemPath initialDirectory = null, string fileName = null)
    {
      // Each file type is mapped to its protocol counterpart, with every extension passed through
      // GetTrimmedExtension.
      var types = filetypes.Select(x =>
          new Rider.Model.Dialog.ChooseFileType(x.DisplayName, x.Extensions.Select(ICommonFileDialogsEx.GetTrimmedExtension).ToList()))
        .ToList();

      // A missing start directory is sent as an empty path string, because RdFileSystemPath is
      // built from a string.
      return new FileDialogParams(windowTitle, types, new RdFileSystemPath(initialDirectory?.ToString() ?? ""), fileName);
    }

    public IEnumerable<string> BrowseForFoldersWithMultiselect(string title = "Select Folders",
      FileSystemPath initialFolder = null, IWindowOwner windowOwner = null)
    {
      return null;
    }

    public FileSystemPath BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes,
      FileSystemPath initialDirectory = null)
    {
      var dialogParams = GetParams(windowtitle, filetypes, initialDirectory ??
                                                       FileSystemPath.TryParse(myOpenFolder.Value));

      var fileSystemPath = myDialogModel.BrowseForOpenFile.Sync(dialogParams, myEndlessTimeout);
      // A null response means nothing was chosen, so the setting stays as it was.
      if (fileSystemPath == null) return null;

      myOpenFolder.Value = fileSystemPath.Path;
      return FileSystemPath.Parse(fileSystemPath.Path);
    }

    public ICollection<FileSystemPath> BrowseForOpenMultipleFiles(string windowtitle, ChooseFileType[] filetypes,
      FileSystemPath initialDirectory = null)
    {
      var dialogParams = GetParams(windowtitle, filetypes, initialDirectory ??
                                                       FileSystemPath.TryParse(myOpenFolder.Value));

      var directory = myDialogModel.BrowseForOpenMultipleFiles.Sync(dialogParams, myEndlessTimeout);
      // Only the first selected path is remembered as the open folder.
      if (directory != null && directory.Count > 0)
        myOpenFolder.Value = directory[0].Path;

      if (directory == null) return null;

      // Paths are parsed leniently, so an entry that cannot be parsed gives an empty path instead
      // of throwing.
      return directory.Select(p => FileSystemPath.TryParse(p.Path))
        .ToArray();
    }

    /// <summary>
    /// Example: for a file "C:\a\b.txt" that is not a directory this returns "C:\a". A directory
    /// path that does not exist also yields its parent.
    /// </summary>
    private static string GetFolderPath([NotNull] FileSystemPath fsPath)
    {
      if (!fsPath.ExistsDirectory)
        return fsPath.Parent.FullPath;

      return fsPath.FullPath;
    }

    public FileSystemPath BrowseForSaveFile(string windowtitle, ChooseFileType[] filetypes,
      FileSystemPath initialDirectory = null, string fileName = null)
    {
      var dialogParams = GetParams(windowtitle, filetypes, initialDirectory ??
                                                       FileSystemPath.TryParse(mySaveFolder.Value), fileName);

      var resultingFolder = myDialogModel.BrowseForSaveFile.Sync(dialogParams, myEndlessTimeout);
      // Null-conditional access keeps a null response from throwing here; a result equal to Empty
      // then returns null without storing anything.
      var fsPath = FileSystemPath.TryParse(resultingFolder?.Path);
      if (fsPath == FileSystemPath.Empty) return null;

      // The save folder is kept apart from the open folder, so the two kinds of dialog remember
      // different places.
      mySaveFolder.Value = GetFolderPath(fsPath);
      return FileSystemPath.Parse(resultingFolder.Path);
    }

    /// <summary>
    /// These members block the calling thread until the dialog closes and return a task that is
    /// already complete.
    /// </summary>
    Task<FileSystemPath> IAsyncCommonFileDialogs.BrowseForFolder(string windowtitle, FileSystemPath initialFolder)
    {
      return Task.FromResult(((ICommonFileDialogs)this).BrowseForFolder(windowtitle, initialFolder));
    }

    Task<FileSystemPath> IAsyncCommonFileDialogs.BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes,
      FileSystemPath initialFolder, string fileName)
    {
      return Task.FromResult(((ICommonFileDialogs)this).BrowseForOpenFile(windowtitle, filetypes, initialFolder));
    }

    Task<ICollection<FileSystemPath>> IAsyncCommonFileDialogs.BrowseForOpenMultipleFiles(string windowtitle,
      ChooseFileType[] filetypes, FileSystemPath initialFolder)
    {
      return Task.FromResult(((ICommonFileDialogs)this).BrowseForOpenMultipleFiles(windowtitle, filetypes,
        initialFolder));
    }

    Task<FileSystemPath> IAsyncCommonFileDialogs.BrowseForSaveFile(string windowtitle, ChooseFileType[] filetypes,
      FileSystemPath initialFolder,
      string fileName)
    {
      return Task.FromResult(((ICommonFileDialogs)this).BrowseForSaveFile(windowtitle, filetypes, initialFolder,
        fileName));
    }
  }
}
