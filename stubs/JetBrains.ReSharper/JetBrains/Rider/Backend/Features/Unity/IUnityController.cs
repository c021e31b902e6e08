// Stands in for the IDE's link to the Unity editor.
namespace JetBrains.Rider.Backend.Features.Unity;

public interface IUnityController
{
  bool IsUnitySolution();
}
