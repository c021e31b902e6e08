/*
 * Reports whether profiling can start, both as a direct check and as an observable value.
 */
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  public interface ICanStartProfiling
  {
    IDataProvider<bool> CanStartProvider { get; }

    bool CanStart();
  }
}
