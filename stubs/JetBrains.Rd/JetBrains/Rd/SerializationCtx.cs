// Stands in for the protocol framework's SerializationCtx: what a reader or writer of values needs from its protocol.
namespace JetBrains.Rd
{
  public readonly struct SerializationCtx
  {
    public SerializationCtx(ISerializers serializers)
    {
      Serializers = serializers;
    }

    public SerializationCtx(IProtocol protocol) : this(protocol.Serializers)
    {
    }

    public ISerializers Serializers { get; }
  }
}
