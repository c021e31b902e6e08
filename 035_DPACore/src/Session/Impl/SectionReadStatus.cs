/*
 * Enumerates four outcomes of reading a section: no events, more events, finished or aborted.
 */
namespace DPA.Core.Session.Impl
{
  public enum SectionReadStatus
  {
    NoEvents,
    MoreEvents,
    Finished,
    Aborted
  }
}
