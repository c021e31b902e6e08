/*
 * Declares a single check that receives a suspicion, its session and an over-threshold flag, and
 * returns a boolean.
 */
using DPA.Core.Model.Session;

namespace DPA.Core.Session
{
  public interface ISuspicionPrefilter
  {
    bool PrefilterSuspicion(Suspicion suspicion, ISession session, bool overThreshold);
  }
}
