// Stands in for the protocol framework's IIdentities: makes fresh ids for objects created while connected.
namespace JetBrains.Rd
{
  public interface IIdentities
  {
    RdId Next(RdId parent);
  }
}
