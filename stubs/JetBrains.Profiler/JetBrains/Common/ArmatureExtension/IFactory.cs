// Stands in for the profiler libraries' factory of a scope's services.
namespace JetBrains.Common.ArmatureExtension
{
  public interface IFactory
  {
    T Create<T>();
  }
}
