// Stands in for the host platform's set of settings layers a store reads through.
namespace JetBrains.Application.Settings.Implementation;

public class ImmutableContextBoundMountPoints
{
  public static ImmutableContextBoundMountPoints Create(params object[] mountPoints) => new();
}
