// Stand-in for the platform's source of interruption requests for work done under a lock.
namespace JetBrains.Util.Threading
{
  public interface IInterruptionSource
  {
  }
}
