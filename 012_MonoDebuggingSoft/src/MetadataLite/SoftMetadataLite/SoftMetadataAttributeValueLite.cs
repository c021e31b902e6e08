using System.Linq;
using Mono.Debugger.Soft;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  /// <summary>
  /// A constant argument of a custom attribute; an array argument gives an array of wrapped elements,
  /// a primitive its plain value.
  /// </summary>
  public class SoftMetadataAttributeValueLite : IMetadataAttributeValueLite
  {
    private readonly CustomAttributeTypedArgumentMirror myArgument;

    public SoftMetadataAttributeValueLite(CustomAttributeTypedArgumentMirror argument)
    {
      myArgument = argument;
    }

    /// <summary>The library gives the argument's type as a local type only, so this is left to the value.</summary>
    public IMetadataTypeLite Type => null;

    public object Value => myArgument.Value switch
    {
      CustomAttributeTypedArgumentMirror[] elements => elements.Select(e => (IMetadataAttributeValueLite) new SoftMetadataAttributeValueLite(e)).ToArray(),
      PrimitiveValue primitive => primitive.Value,
      var value => value
    };
  }
}
