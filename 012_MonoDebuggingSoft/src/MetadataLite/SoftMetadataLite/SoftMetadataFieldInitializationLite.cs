/*
 * Pairs a field from an attribute's named arguments with its value, wrapping both through
 * MirrorsToLite on each read.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  /// <summary>
  /// One field assignment from a custom attribute's named arguments.
  /// </summary>
  public class SoftMetadataFieldInitializationLite : IMetadataFieldInitializationLite
  {
    private readonly FieldInfoMirror myField;
    private readonly CustomAttributeTypedArgumentMirror myValue;

    public SoftMetadataFieldInitializationLite(FieldInfoMirror field, CustomAttributeTypedArgumentMirror value)
    {
      myField = field;
      myValue = value;
    }

    /// <summary>
    /// Field is null when the stored field is null, but Value is wrapped without any null check.
    /// </summary>
    public IMetadataFieldLite Field => MirrorsToLite.ToLite(myField);
    public IMetadataAttributeValueLite Value => MirrorsToLite.ToLite(myValue);
  }
}
