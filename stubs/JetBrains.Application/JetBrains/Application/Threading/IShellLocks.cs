// Stands in for the host platform's read/write locks and primary-thread access.

namespace JetBrains.Application.Threading;

public interface IShellLocks : IThreading
{
}
