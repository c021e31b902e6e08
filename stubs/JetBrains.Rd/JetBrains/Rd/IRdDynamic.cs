// Stands in for the protocol framework's IRdDynamic: anything placed in a protocol's tree of objects.
namespace JetBrains.Rd
{
  public interface IRdDynamic
  {
    IProtocol Proto { get; }

    SerializationCtx SerializationContext { get; }

    string Location { get; }
  }
}
