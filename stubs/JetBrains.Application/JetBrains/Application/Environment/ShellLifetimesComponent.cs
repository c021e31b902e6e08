// Stands in for the host platform's shell lifetimes: the lifetime the shell's components live in.
using JetBrains.Lifetimes;

namespace JetBrains.Application.Environment;

public class ShellLifetimesComponent
{
  public ShellLifetimesComponent(Lifetime lifetime) => ShellLifetime = lifetime;

  public Lifetime ShellLifetime { get; }
}
