/*
 * Exposes launched process names as an observable read-only string collection.
 */
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface ICompletionSource
  {
    IReadonlyCollectionEvents<string> LaunchedProcesses { get; }
  }
}
