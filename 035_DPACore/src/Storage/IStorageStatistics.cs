/*
 * Declares a single call that logs storage statistics.
 */
namespace DPA.Core.Storage
{
  public interface IStorageStatistics
  {
    void LogStatistics();
  }
}
