// Stands in for the host's names of the products it can find installed.
namespace JetBrains.Application.Install.Installable;

public static class KnownProducts
{
  public const string DotMemory = "dotMemory";
}
