// Stands in for the host platform's threading services; the host here runs everything on the caller's thread.
namespace JetBrains.Application.Threading;

[ShellComponent]
public class Threading : IThreading
{
}
