/*
 * Backend thread that extends the client thread with its raw thread and physical adapter.
 */
namespace Mono.Debugging.Backend.Threads;

public interface IThread<out TThread> : Client.Threads.IThread
{
    TThread Thread { get; }

    IThreadPhysicalAdapter PhysicalAdapter { get; }
}
