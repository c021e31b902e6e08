// Stands in for the IDE's link to the Unity editor (an engine, not rebuilt): no solution here is a Unity one.
using JetBrains.ProjectModel;

namespace JetBrains.Rider.Backend.Features.Unity;

[SolutionComponent]
public class UnityController : IUnityController
{
  public bool IsUnitySolution() => false;
}
