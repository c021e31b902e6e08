// Stands in for the host platform's shutdown requests: a request ends the host's lifetime, which ends its run.
using JetBrains.Lifetimes;

namespace JetBrains.Application;

public class ApplicationShutdownRequests
{
  private readonly LifetimeDefinition myHostLifetime;

  /// <summary>Ends a lifetime of its own, nested in the given one, which the host's run follows.</summary>
  public ApplicationShutdownRequests(Lifetime lifetime) => myHostLifetime = lifetime.CreateNested();

  public ApplicationShutdownRequests(LifetimeDefinition hostLifetime) => myHostLifetime = hostLifetime;

  public Lifetime HostLifetime => myHostLifetime.Lifetime;

  public ShutdownErrorStatus? RequestedStatus { get; private set; }

  public void ShutdownRequested(ShutdownErrorStatus status)
  {
    RequestedStatus = status;
    myHostLifetime.Terminate();
  }

  public enum ShutdownErrorStatus
  {
    Success,
    Error,
    Unspecified
  }
}
