/*
 * Provides an array role for Soft debugger values: rank, lengths of each dimension, lower bounds,
 * element type, and getting and setting elements. Every member fetches the value again through the
 * reference with the creation options and works on the resulting ArrayMirror.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  public class SoftArrayValueRole : ArrayValueRoleBase<Value>
  {
    public SoftArrayValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType,
      IValueServicesFacade<Value> valueServicesFacade, IValueFetchOptions creationOptions)
      : base(valueReference, reifiedType, valueServicesFacade, creationOptions)
    {
    }

    private ArrayMirror ArrayValue() =>
      ValueReference.GetValue(CreationOptions).AsStrong<ArrayMirror>("The value is not an array");


    public override int Rank => ArrayValue().Rank;
    public override int[] Dimensions => ArrayValue().GetLengths();
    public override int[] BaseIndices => ArrayValue().GetLowerBounds();
    public override IMetadataTypeLite ElementType => ArrayValue().Type.GetElementType().ToLite();

    public override Value GetElement(params int[] indices) => ArrayValue().GetElement(indices);

    public override void SetElement(Value newElementValue, params int[] indices)
    {
      // If the element type is not a value type, as in object[], the new value first goes through
      // BoxIfNeeded in the originating frame, so a primitive such as 5 can be stored as an object.
      // Arrays with value-type elements receive the value as given.
      if (!ElementType.IsRuntimeValueType())
      {
        var frame = ValueReference.OriginatingFrame;
        newElementValue = newElementValue.BoxIfNeeded(frame, (SoftDebuggerSession)frame.DebuggerSession);
      }

      ArrayValue().SetElement(indices, newElementValue);
    }
  }
}
