// Stands in for the profiler libraries' accessor that leases a value for a lifetime.
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util;

public interface IAccessor<out T>
{
  T Get(Lifetime lifetime);
}
