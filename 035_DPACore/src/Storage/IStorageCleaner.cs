/*
 * Runs a cancellable clean and reports its outcome as a bool.
 */
using System.Threading;

namespace DPA.Core.Storage
{
  public interface IStorageCleaner
  {
    bool Clean(CancellationToken cancellationToken);
  }
}
