// Stands in for the IDE frontend's file dialog model, bound by the UI host launcher: each call shows a dialog on the frontend and answers its choice, null when cancelled.
using System.Collections.Generic;
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model.Dialog
{
  public class DialogModel : RdExtBase
  {
    public DialogModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);

    public RdCall<FileDialogParams, RdFileSystemPath> BrowseForOpenFolder { get; }
    public RdCall<FileDialogParams, RdFileSystemPath> BrowseForOpenFile { get; }
    public RdCall<FileDialogParams, List<RdFileSystemPath>> BrowseForOpenMultipleFiles { get; }
    public RdCall<FileDialogParams, RdFileSystemPath> BrowseForSaveFile { get; }
  }

  public sealed record ChooseFileType(string Name, List<string> Extensions);

  public sealed record RdFileSystemPath(string Path);

  public sealed record FileDialogParams(string Title, List<ChooseFileType> FileTypes, RdFileSystemPath InitialDirectory, string FileName);
}
