namespace JetBrains.Rider.Model
{
  /// <summary>The protocol's command for the profiled process <see cref="Pid"/>.</summary>
  public class ProfilerProcessCommand
  {
    public ProfilerProcessCommand(ProfilerCoreCommand command, int pid)
    {
      Command = command;
      Pid = pid;
    }

    public ProfilerCoreCommand Command { get; }

    public int Pid { get; }
  }
}
