/*
 * Holds the product name and the backend executable's name without its extension.
 */
namespace JetBrains.DPA.Protocol.Core.BuildScript
{
  public static class Constants
  {
    public static readonly string ProductName = "DpaHost";

    public const string ExecutableNameWithoutExtension = "JetBrains.DPA.Protocol.Backend";
  }
}
