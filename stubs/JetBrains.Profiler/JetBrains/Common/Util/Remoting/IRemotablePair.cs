// Stands in for the profiler libraries' value that has a twin on the other side of a remote snapshot.
namespace JetBrains.Common.Util.Remoting;

public interface IRemotablePair<out T>
{
  T Value { get; }
}
