/*
 * A name-data pair; a node's fields, properties and methods are listed as these.
 */
namespace JetBrains.Rider.Model
{
  public sealed record RdPairFrontendModel(string Name, string Data);
}
