/*
 * A runtime view of a type, holding its metadata type and an optional Base. Statics come in two
 * forms: value references from GetTypeObject, GetStaticFields and GetStaticProperties, and plain
 * values from the matching Value methods. The filters receive field or property metadata and
 * choose which members are returned, and every call needs a stack frame.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.TypeSystem
{
  public interface IReifiedType : IDebuggerHierarchyObject
  {
    IMetadataTypeLite MetadataType { get; }

    [CanBeNull]
    IReifiedType Base { get; }

    IValueReference GetTypeObject(IStackFrame frame);
    System.Collections.Generic.IEnumerable<IValueReference> GetStaticFields(IStackFrame frame, System.Func<IMetadataFieldLite, bool> filter);
    System.Collections.Generic.IEnumerable<IValueReference> GetStaticProperties(IStackFrame frame, System.Func<IMetadataPropertyLite, bool> filter);

    IValue GetTypeObjectValue(IStackFrame frame);
    System.Collections.Generic.IEnumerable<IValue> GetStaticFieldValues(IStackFrame frame, System.Func<IMetadataFieldLite, bool> filter);
    System.Collections.Generic.IEnumerable<IValue> GetStaticPropertyValues(IStackFrame frame, System.Func<IMetadataPropertyLite, bool> filter);
  }
}
