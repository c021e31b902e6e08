/*
 * Builds CollectorParameters for a run and derives child-session parameters from an existing set.
 */
using System.Collections.Generic;
using DPA.Core.Model;

namespace DPA.Core.Processing
{
  public interface ICollectorParametersService
  {
    /// <summary>
    /// The out parameter also hands back the inspections that are active for these parameters.
    /// </summary>
    CollectorParameters GetCollectorParameters(bool underDebugging, bool isAttach, out ICollection<IssueType> activeInspections);

    CollectorParameters GetChildSessionCollectorParameters(CollectorParameters collectorParameters);
  }
}
