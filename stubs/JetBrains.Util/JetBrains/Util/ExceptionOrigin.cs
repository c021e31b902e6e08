// Stands in for the platform's note of where a logged exception came from.
namespace JetBrains.Util
{
  public enum ExceptionOrigin
  {
    Unknown,
    BackgroundOrAsync,
    UserCode,
    ExternalDependency,
    Program,
    Algorithmic
  }
}
