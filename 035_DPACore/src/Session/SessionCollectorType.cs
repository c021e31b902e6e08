/*
 * Distinguishes a local session collector from an external one.
 */
namespace DPA.Core.Session
{
  public enum SessionCollectorType
  {
    Local,
    External
  }
}
