// Stands in for the protocol framework's IdKind: which end of a connection makes an id, so both ends never make the same one.
namespace JetBrains.Rd
{
  public enum IdKind
  {
    Client,
    Server
  }
}
