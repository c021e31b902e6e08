/*
 * Reports whether a process, given by name, passes a filter.
 */
namespace DPA.Core.Processing.Impl
{
  public interface IProcessFilterService
  {
    bool PassFilter(string processName);
  }
}
