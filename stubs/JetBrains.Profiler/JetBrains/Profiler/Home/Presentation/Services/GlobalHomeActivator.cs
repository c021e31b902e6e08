// Stands in for the profiler home's activator of the global home screen: active while its provider says so.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.Profiler.Home.Presentation.Services
{
  public interface IGlobalHomeActivator
  {
    IDataProvider<bool> IsActive { get; }
  }

  public sealed class GlobalHomeActivator(IDataProvider<bool> isActive) : IGlobalHomeActivator
  {
    public IDataProvider<bool> IsActive { get; } = isActive;
  }
}
