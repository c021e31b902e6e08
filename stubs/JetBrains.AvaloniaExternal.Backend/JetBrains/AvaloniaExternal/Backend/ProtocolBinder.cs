// Stands in for the out-of-process UI framework's access to the protocol that a UI process's model is bound to.
using JetBrains.Collections.Viewable;
using JetBrains.Rd;

namespace JetBrains.AvaloniaExternal.Backend;

public class ProtocolBinder
{
  public ProtocolBinder(IProtocol protocol, IScheduler scheduler)
  {
    Protocol = protocol;
    Scheduler = scheduler;
  }

  public IProtocol Protocol { get; }

  public IScheduler Scheduler { get; }
}
