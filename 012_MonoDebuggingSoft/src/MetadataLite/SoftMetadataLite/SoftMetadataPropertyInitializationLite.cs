/*
 * Pairs a property mirror with a typed attribute argument mirror, describing one named property
 * assignment in an attribute. Both are converted through MirrorsToLite only when read.
 */
using Mono.Debugging.MetadataLite.API;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  public class SoftMetadataPropertyInitializationLite : IMetadataPropertyInitializationLite
  {
    private readonly PropertyInfoMirror myProperty;
    private readonly CustomAttributeTypedArgumentMirror myValue;

    public SoftMetadataPropertyInitializationLite(PropertyInfoMirror property, CustomAttributeTypedArgumentMirror value)
    {
      myProperty = property;
      myValue = value;
    }

    public IMetadataPropertyLite Property => MirrorsToLite.ToLite(myProperty);
    public IMetadataAttributeValueLite Value => MirrorsToLite.ToLite(myValue);
  }
}
