/*
 * References one element of a fixed-size buffer that the runtime delivered as a single primitive
 * whose value is an array. The base class keeps the role factory, parent, frame, index and element
 * type. This subclass overrides only reading: it takes the element at the stored index and turns
 * it into a primitive mirror through the value factory.
 */
using System;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Soft.Values.ValueReferences
{
  public class SoftFixedArrayValueReference : FixedArrayValueReference<Value>
  {
    private readonly IValueFactory<Value> myValueFactory;
    private readonly PrimitiveValue myArrayValue;
    private readonly int myIndex;

    public SoftFixedArrayValueReference(IValueRoleFactory<Value> factory,
                                        IValueReference parent,
                                        IValueFactory<Value> valueFactory,
                                        IStackFrame stackFrame,
                                        PrimitiveValue arrayValue,
                                        int index,
                                        IMetadataTypeLite type) :
      base(factory, parent, valueFactory, stackFrame, index, type)
    {
      myValueFactory = valueFactory;
      myArrayValue = arrayValue;
      myIndex = index;
    }

    /// <summary>
    /// Reads the element on every call with no caching; the cast to Array and the index lookup
    /// throw if the primitive holds no array or the index is out of range.
    /// </summary>
    public override Value GetValue(IValueFetchOptions options) => myValueFactory.CreatePrimitive(OriginatingFrame, options, ((Array)myArrayValue.Value).GetValue(myIndex));
  }
}
