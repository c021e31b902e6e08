// Stands in for the IDE's protocol id of a solution's project model; one solution here.
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Feature.Services.Protocol;

public static class SolutionProjectIdEx
{
  public static object GetRdProjectId(this ISolution solution) => 0;
}
