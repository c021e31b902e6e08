// Stands in for the IDE's ids of the editor's colours.
namespace JetBrains.Rider.Model;

public static class ColorIds
{
  public const string REPackageSource = "ReSharper Package Source";
  public const string REDebugMethodCall = "ReSharper Method Call";
}
