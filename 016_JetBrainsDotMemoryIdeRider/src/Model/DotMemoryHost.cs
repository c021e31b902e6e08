using JetBrains.Collections.Viewable;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model
{
  /// <summary>The memory profiler's model between the IDE backend and frontend, an extension of the open solution.</summary>
  public class DotMemoryHost : RdExtBase
  {
    private readonly RdProperty<DotMemoryHostProfilingSession> myProfilingSession =
      new(DotMemoryHostProfilingSession.Read, DotMemoryHostProfilingSession.Write);
    private readonly RdSignal<string> myImportWorkspace = new(Serializers.ReadString, Serializers.WriteString);
    private readonly RdProperty<bool> myAppStarted = new(Serializers.ReadBool, Serializers.WriteBool, false);

    public DotMemoryHost()
    {
      BindableChildren.Add(new("profilingSession", myProfilingSession));
      BindableChildren.Add(new("importWorkspace", myImportWorkspace));
      BindableChildren.Add(new("appStarted", myAppStarted));
    }

    public IViewableProperty<DotMemoryHostProfilingSession> ProfilingSession => myProfilingSession;

    /// <summary>A workspace file that the frontend asks the profiler process to open.</summary>
    public ISignal<string> ImportWorkspace => myImportWorkspace;

    public IViewableProperty<bool> AppStarted => myAppStarted;
  }
}
