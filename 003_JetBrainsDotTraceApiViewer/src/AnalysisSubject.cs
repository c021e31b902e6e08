/*
 * Lists the two subjects, time and allocations, that SetAnalysisSubjectFilter accepts.
 */
namespace JetBrains.DotTrace.Api.Viewer
{
  public enum AnalysisSubject
  {
    Time,
    Allocations
  }
}
