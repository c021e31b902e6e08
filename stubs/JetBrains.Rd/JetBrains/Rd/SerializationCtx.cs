// Stands in for the protocol framework's SerializationCtx: what a reader or writer of values needs from its protocol.
namespace JetBrains.Rd
{
  public readonly struct SerializationCtx
  {
    public SerializationCtx(ISerializers serializers)
    {
      Serializers = serializers;
    }

    /// <summary>Intern roots are not kept here; values are always written whole.</summary>
    public SerializationCtx(ISerializers serializers, object internRoots) : this(serializers)
    {
    }

    public SerializationCtx(IProtocol protocol) : this(protocol.Serializers)
    {
    }

    public ISerializers Serializers { get; }
  }
}
