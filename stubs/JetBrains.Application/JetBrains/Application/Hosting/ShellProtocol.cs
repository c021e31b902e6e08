// Stands in for the host platform's protocol of a product process with the IDE, a shell component: here it has no wire, as the UI host's launcher binds the models to protocols of its own.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;

namespace JetBrains.Application.Hosting;

[ShellComponent]
public sealed class ShellProtocol(Lifetime lifetime) : IProtocol
{
  public string Name => "Shell";

  public ISerializers Serializers { get; } = new Serializers();

  public IIdentities Identities { get; } = new Identities(IdKind.Client);

  public IScheduler Scheduler => SynchronousScheduler.Instance;

  public IWire Wire => null!;

  public Lifetime Lifetime { get; } = lifetime;

  public IProtocol Proto => this;

  public SerializationCtx SerializationContext => default;

  public string Location => Name;
}
