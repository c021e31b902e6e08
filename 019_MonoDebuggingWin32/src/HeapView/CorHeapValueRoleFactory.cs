/*
 * Chooses and builds the role that lets the debugger display a heap value reference.
 * GetHeapValueRole reads the reference's element kind, runtime type and type id, and returns a
 * null-reference role when the exact address is zero. Otherwise it switches on the element kind to
 * build a primitive, string, delegate, object or array role, first fetching the matching type or
 * array layout from the process. General object roles pass through the decorator factory before
 * being returned, and kinds the heap view cannot show throw.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Utils;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.HeapView.Delegates;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.HeapView
{
  [global::Mono.Debugging.Autofac.DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorHeapValueRoleFactory
  {
    /// <summary>
    /// Used only to resolve metadata for object types when checking for delegates.
    /// </summary>
    private CorDebuggerSession myDebuggerSession;

    [NotNull]
    private readonly ObjectValueRoleDecoratorFactory<ICorValue> myObjectValueRoleDecoratorFactory;

    [NotNull]
    private readonly IEnumerable<IHeapDelegateMethodMetadataRetriever> myMethodMetadataRetrievers;

    [NotNull]
    private readonly CorTypeUniverse myTypeUniverse;

    public CorHeapValueRoleFactory(
      [NotNull] CorDebuggerSession corDebuggerSession,
      [NotNull] ObjectValueRoleDecoratorFactory<ICorValue> objectValueRoleDecoratorFactory,
      [NotNull] IEnumerable<IHeapDelegateMethodMetadataRetriever> methodMetadataRetrievers,
      [NotNull] CorTypeUniverse typeUniverse)
    {
      myDebuggerSession = corDebuggerSession;
      myObjectValueRoleDecoratorFactory = objectValueRoleDecoratorFactory;
      myMethodMetadataRetrievers  = methodMetadataRetrievers;
      myTypeUniverse              = typeUniverse;
    }

    [NotNull]
    public IValueRole<ICorValue> GetHeapValueRole(
      [NotNull] CorHeapValueReferenceBase reference,
      [NotNull] IValueFetchOptions options)
    {
      var process5 = reference.Process;
      var corElementType = reference.CorElementType;
      var corDebugType = reference.CorDebugType;
      var typeId = reference.TypeId;
      // The reified type is resolved before the null check, so a null reference still carries its
      // type.
      var reifiedType = myTypeUniverse.GetReifiedType(corDebugType);
      // A zero exact address stands for null. The role is built without querying any layout, so
      // this check must stay ahead of the switch.
      if (reference.ExactValueAddress == 0)
      {
        return new NullReferenceRole<ICorValue>(reference,  reifiedType, options);
      }

      switch (corElementType)
      {
        
        // All primitive kinds share one path, which needs the type layout of the value's type id.
        case CorElementType.ELEMENT_TYPE_BOOLEAN:
        case CorElementType.ELEMENT_TYPE_CHAR:
        case CorElementType.ELEMENT_TYPE_I1:
        case CorElementType.ELEMENT_TYPE_U1:
        case CorElementType.ELEMENT_TYPE_I2:
        case CorElementType.ELEMENT_TYPE_U2:
        case CorElementType.ELEMENT_TYPE_I4:
        case CorElementType.ELEMENT_TYPE_U4:
        case CorElementType.ELEMENT_TYPE_I8:
        case CorElementType.ELEMENT_TYPE_U8:
        case CorElementType.ELEMENT_TYPE_R4:
        case CorElementType.ELEMENT_TYPE_R8:
        case CorElementType.ELEMENT_TYPE_I:
        case CorElementType.ELEMENT_TYPE_U:
          HResultsEx.AssertSucceeded(process5.GetTypeLayout(typeId, out var typeLayout), 
            "process5.GetTypeLayout(reference.HeapObject.type, out typeLayout)");
          return new CorPrimitiveHeapRole(corElementType, reifiedType, typeLayout, reference, process5, options);
        // Strings need no layout here; the role is given the type id instead.
        case CorElementType.ELEMENT_TYPE_STRING:
          return new CorStringHeapRole(reifiedType, typeId, reference, process5, options);
        // Value types, classes and plain objects read their layout first. Metadata then decides
        // between the delegate role and the general object role.
        case CorElementType.ELEMENT_TYPE_VALUETYPE:
        case CorElementType.ELEMENT_TYPE_CLASS:
        case CorElementType.ELEMENT_TYPE_OBJECT:
          HResultsEx.AssertSucceeded(process5.GetTypeLayout(typeId, out var objectTypeLayout), 
                                 "process5.GetTypeLayout(reference.HeapObject.type, out typeLayout)");
          var metadataType = corDebugType.GetMetadataType(myDebuggerSession);
          // Delegates get their own role with the method-metadata retrievers and are returned
          // without the decorator.
          if (metadataType.IsDelegate())
          {
            return new CorDelegateObjectHeapValueRole(objectTypeLayout, typeId, reifiedType, reference, process5,  myMethodMetadataRetrievers, options);
          }
          
          var corObjectHeapRole = new CorObjectHeapRole(objectTypeLayout, typeId, reifiedType, reference, process5, options);
          // Only the general object role goes through the decorator factory.
          return myObjectValueRoleDecoratorFactory.Decorate(corObjectHeapRole);
        case CorElementType.ELEMENT_TYPE_ARRAY:
        case CorElementType.ELEMENT_TYPE_SZARRAY:
          HResultsEx.AssertSucceeded(process5.GetArrayLayout(typeId, out var arrayLayout), 
            "process5.GetArrayLayout(reference.TypeId, out arrayLayout)");
          // The explicit cast throws InvalidCastException if the type universe returned some other
          // kind of reified type.
          return new CorArrayHeapRole(arrayLayout, (CorReifiedType) reifiedType, reference, process5, options);
        // The kinds listed here are rejected with a NotSupportedException that names the kind. Any
        // value not named in the switch falls to the default and throws
        // ArgumentOutOfRangeException.
        case CorElementType.ELEMENT_TYPE_END:
        case CorElementType.ELEMENT_TYPE_VOID:
        case CorElementType.ELEMENT_TYPE_PTR:
        case CorElementType.ELEMENT_TYPE_BYREF:
        case CorElementType.ELEMENT_TYPE_VAR:
        case CorElementType.ELEMENT_TYPE_GENERICINST:
        case CorElementType.ELEMENT_TYPE_TYPEDBYREF:
        case CorElementType.ELEMENT_TYPE_FNPTR:
        case CorElementType.ELEMENT_TYPE_MVAR:
        case CorElementType.ELEMENT_TYPE_CMOD_REQD:
        case CorElementType.ELEMENT_TYPE_CMOD_OPT:
        case CorElementType.ELEMENT_TYPE_INTERNAL:
        case CorElementType.ELEMENT_TYPE_MAX:
        case CorElementType.ELEMENT_TYPE_MODIFIER:
        case CorElementType.ELEMENT_TYPE_SENTINEL:
        case CorElementType.ELEMENT_TYPE_PINNED:
          throw new NotSupportedException($"Element type {corElementType} is not supported by the heap view");
        default:
          throw new ArgumentOutOfRangeException(nameof(corElementType), corElementType, null);
      }
    }
  }
}
