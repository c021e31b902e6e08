// Stands in for the host platform's threading services; the host here runs everything on the caller's thread.
namespace JetBrains.Application.Threading;

[ShellComponent]
public class Threading : IShellLocks
{
  public GroupingEvents GroupingEvents { get; } = new();

  public ReentrancyGuard ReentrancyGuard { get; } = new();
}
