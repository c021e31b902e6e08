using JetBrains.Collections.Viewable;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The model between the IDE backend and the profiler UI process: profile requests, session commands, file dialogs
  /// and the workspace the process has selected.
  /// </summary>
  public class DotMemoryBackendModel : RdExtBase
  {
    private readonly RdProperty<DotMemoryBackendSessionCommand> mySessionCommand =
      new(Serializers.ReadEnum<DotMemoryBackendSessionCommand>, Serializers.WriteEnum);
    private readonly RdProperty<bool> myIsProfilingFinished = new(Serializers.ReadBool, Serializers.WriteBool);
    private readonly RdSignal<FileDialogOptions> myOpenSingleFileDialog = new(FileDialogOptions.Read, FileDialogOptions.Write);
    private readonly RdSignal<FileDialogResult> myReceiveSingleFilePath = new(FileDialogResult.Read, FileDialogResult.Write);
    private readonly RdSignal<string> myProfile = new(Serializers.ReadString, Serializers.WriteString);
    private readonly RdProperty<string> mySelectedWorkspacePath = new(Serializers.ReadString.NullableClass(), Serializers.WriteString.NullableClass());

    public DotMemoryBackendModel()
    {
      BindableChildren.Add(new("sessionCommand", mySessionCommand));
      BindableChildren.Add(new("isProfilingFinished", myIsProfilingFinished));
      BindableChildren.Add(new("openSingleFileDialog", myOpenSingleFileDialog));
      BindableChildren.Add(new("receiveSingleFilePath", myReceiveSingleFilePath));
      BindableChildren.Add(new("profile", myProfile));
      BindableChildren.Add(new("selectedWorkspacePath", mySelectedWorkspacePath));
    }

    public IViewableProperty<DotMemoryBackendSessionCommand> SessionCommand => mySessionCommand;

    public IViewableProperty<bool> IsProfilingFinished => myIsProfilingFinished;

    /// <summary>Fired by the process; the IDE answers through <see cref="ReceiveSingleFilePath"/>.</summary>
    public ISignal<FileDialogOptions> OpenSingleFileDialog => myOpenSingleFileDialog;

    public ISignal<FileDialogResult> ReceiveSingleFilePath => myReceiveSingleFilePath;

    /// <summary>The path of a profile configuration file for the process to read and start.</summary>
    public ISignal<string> Profile => myProfile;

    public IViewableProperty<string> SelectedWorkspacePath => mySelectedWorkspacePath;
  }
}
