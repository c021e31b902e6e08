using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// An attribute argument: a type argument is given as a lite type, an array as an array of lite values.
  /// </summary>
  public class JetMetadataAttributeValueLite : IMetadataAttributeValueLite
  {
    private readonly MetadataAttributeValue myValue;

    public JetMetadataAttributeValueLite(MetadataAttributeValue value)
    {
      myValue = value;
    }

    public IMetadataTypeLite Type => myValue.Type.ToLite();

    public object Value => myValue.Value switch
    {
      IMetadataType type => type.ToLite(),
      MetadataAttributeValue[] values => values.Select(JetMetadataToLite.ToLite).ToArray(),
      var value => value
    };
  }
}
