// Stands in for the measuring core inside a profiled process (a device here): it follows the commands and reports a snapshot
// transfer when a snapshot is taken; it measures nothing.
using System;
using System.Diagnostics;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Profiler.Profile;

namespace JetBrains.ProfilingInstance;

public class ProfiledProcessCore : IMeasureCoreHostProfile
{
  private readonly Process myProcess;
  private readonly JetBrains.Collections.Viewable.Signal<CoreOperationEventArgs> myOperation = new();

  public ProfiledProcessCore(Process process, string commandLine)
  {
    myProcess = process;
    ProfileeProcessInfo = new ProfileeProcessInfo(process.Id, process.StartInfo.FileName, commandLine);
    CommandLine.Value = commandLine;
  }

  public ProfileeProcessInfo ProfileeProcessInfo { get; }
  public ISource<CoreOperationEventArgs> Operation => myOperation;
  public IProperty<string> CommandLine { get; } = new Property<string>("CommandLine", "");
  public IProperty<MeasureCoreHostProfileStates> MeasureState { get; } = new Property<MeasureCoreHostProfileStates>("MeasureState", MeasureCoreHostProfileStates.Unknown);

  public bool CanClose(CoreCloseWay way) => !myProcess.HasExited;

  public void Execute(MeasureCoreCommand command)
  {
    switch (command)
    {
      case MeasureCoreCommand.Start:
      case MeasureCoreCommand.Resume:
        MeasureState.Value = MeasureCoreHostProfileStates.ApplicationActive;
        break;
      case MeasureCoreCommand.GetSnapshot:
        myOperation.Fire(new CoreOperationEventArgs(StartProgressFinish.Start, new Status(0)));
        myOperation.Fire(new CoreOperationEventArgs(StartProgressFinish.Update, new Status(1)));
        myOperation.Fire(new CoreOperationEventArgs(StartProgressFinish.Finish, new Status(1)));
        MeasureState.Value = MeasureCoreHostProfileStates.CollectProcessCompleted;
        break;
      case MeasureCoreCommand.Pause:
      case MeasureCoreCommand.PauseDataCollectionIfPossible:
        MeasureState.Value = MeasureCoreHostProfileStates.CollectProcessCompleted;
        break;
      case MeasureCoreCommand.Terminate:
      case MeasureCoreCommand.Kill:
        if (!myProcess.HasExited) myProcess.Kill(true);
        break;
      case MeasureCoreCommand.Detach:
        MeasureState.Value = MeasureCoreHostProfileStates.Unknown;
        break;
      default:
        throw new ArgumentOutOfRangeException(nameof(command), command, null);
    }
  }

  private sealed record Status(double Progress) : IProgressStatus
  {
    public string OperationName => "Receiving snapshot";
  }
}
