// Stands in for the profiler libraries' long-running operation handle.

namespace JetBrains.Common.Util;

public interface IAsyncOperation
{
}
