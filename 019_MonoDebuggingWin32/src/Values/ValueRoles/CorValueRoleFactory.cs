/*
 * Chooses the value role that decides how a debuggee value is shown and handled, based on its
 * runtime element type and exact type. GetPrimaryRole fetches the value once and resolves its
 * reified type through the injected type universe. It then checks for void, then for non-pointer
 * null references, and finally switches on the element type to build a primitive, string, pointer,
 * by-ref, boxed-primitive, delegate, object or array role. Several roles receive this factory
 * itself. IsValid is the check that CorArgumentReferenceBase and CorLocalVariableReference pass to
 * their caches.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.MetadataLite;
using Mono.Debugging.Win32.RuntimeInvocation;
using Mono.Debugging.Win32.TypeSystem;
using System;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorValueRoleFactory : IValueRoleFactory<ICorValue>
  {
    private readonly CorMetadataLiteProvider myMetadataLiteProvider;

    /// <summary>
    /// These injected members are set after construction, and GetPrimaryRole and the Create methods
    /// read them, so they must be in place before the first call.
    /// </summary>
    [Injected] public CorDebuggerSession Session { get; protected internal set; }
    [Injected] public CorRuntimeInvocator RuntimeInvocator { get; protected internal set; }
    [Injected] public IMetadataLiteInvocator<ICorValue> MetadataLiteInvocator { get; protected internal set; }
    [Injected] public IValueServicesFacade<ICorValue> ValueServicesFacade { get; protected internal set; }
    [Injected] public ObjectValueRoleDecoratorFactory<ICorValue> ObjectValueRoleDecoratorFactory { get; protected internal set; }

    [Injected]
    public CorTypeUniverse TypeUniverse { get; protected internal set; }

    public CorValueRoleFactory(CorMetadataLiteProvider metadataLiteProvider)
    {
      myMetadataLiteProvider = metadataLiteProvider;
    }

    public IValueRole GetPrimaryRole(IValueReference<ICorValue> value, IValueFetchOptions options)
    {
      // Fetches through the reference, which uses its cache when it has one; a missing underlying
      // debug value is rejected instead of being given a role.
      var corDebugValue = value.GetValue(options).Value;
      if (corDebugValue == null) throw new ArgumentException("corDebugValue");

      var corElementType = corDebugValue.Type();
      var exactCorType = corDebugValue.GetExactType();
      // The reified type is resolved before the void check because even VoidValueRole carries it.
      var reifiedType = TypeUniverse.GetReifiedType(exactCorType);

      if (corDebugValue.IsVoid())
        return new VoidValueRole(reifiedType);

      // The null check below runs only when this query yields a reference interface; values for
      // which it yields null skip that check.
      var referenceValueImpl = corDebugValue.QI<ICorDebugReferenceValue>();

      // Pointers are excluded here, so a zero pointer still reaches the pointer role, while a null
      // object or string becomes a NullReferenceRole.
      if (referenceValueImpl != null && referenceValueImpl.Type() != CorElementType.CorPointerType && referenceValueImpl.IsNull())
        return new NullReferenceRole<ICorValue>(value, reifiedType, options);

      switch (corElementType)
      {
        case CorElementType.Boolean:
        case CorElementType.Char:
        case CorElementType.I1:
        case CorElementType.U1:
        case CorElementType.I2:
        case CorElementType.U2:
        case CorElementType.I4:
        case CorElementType.U4:
        case CorElementType.I8:
        case CorElementType.U8:
        case CorElementType.R4:
        case CorElementType.R8:
        case CorElementType.I:
        case CorElementType.U:
          return new CorPrimitiveValueRole(value, reifiedType, ValueServicesFacade, options);
        case CorElementType.String:
          return CreateString(value, reifiedType, options);
        case CorElementType.CorPointerType:
          // The metadata type is cast to the pointer form that the role takes; the cast throws if
          // the metadata describes another kind of type.
          var pointerTypeMetadata = (IMetadataPointerType) CorMetadataUtil.GetMetadataType(exactCorType, Session);
          return new CorPointerValueRole(this, value, reifiedType, pointerTypeMetadata, options);
        case CorElementType.BYREF:
          // The same applies here: the by-ref role takes the metadata as a reference type, and any
          // other kind makes the cast throw.
          var byrefTypeMetadata = (IMetadataReferenceType) CorMetadataUtil.GetMetadataType(exactCorType, Session);
          return new CorByRefValueRole(this, value, reifiedType, byrefTypeMetadata, options);
        case CorElementType.ValueType:
        case CorElementType.Class:
          var typeMetadata = CorMetadataUtil.GetMetadataType(exactCorType, Session);
          // A class or value type whose metadata maps to a simple primitive element type gets the
          // boxed-primitive role. Delegates are checked next, and every other class or struct
          // falls through to the decorated object role.
          if (typeMetadata.ToElementType().IsSimplePrimitive())
          {
            return new CorBoxedPrimitiveValueRole(value, reifiedType, this, options, Session);
          }
          else if (typeMetadata.IsDelegate())
          {
            return new CorDelegateObjectValueRole(value, reifiedType, options, MetadataLiteInvocator, this);
          }

          return CreateObject(value, reifiedType, options);
        // Both general arrays and single-dimension zero-based arrays use the same array role.
        case CorElementType.Array:
        case CorElementType.SzArray:
          return CreateArray(value, reifiedType, options);
        // Signature-only, marker and internal element kinds are not accepted for a live value and
        // fail with ArgumentOutOfRangeException.
        case CorElementType.Void:
        case CorElementType.End:
        case CorElementType.ValueArrayMarker:
        case CorElementType.Sentinel:
        case CorElementType.R:
        case CorElementType.S:
        case CorElementType.CorMaxType:
        case CorElementType.Modifier:
        case CorElementType.Var:
        case CorElementType.GenericInstantiation:
        case CorElementType.TypeVariableOrMethod:
        case CorElementType.Max:
        case CorElementType.ClassInternal:
        case CorElementType.Internal:
        case CorElementType.PointerOrHandle:
        case CorElementType.AnyCorType:
        case CorElementType.ArgIteratorSignatureType:
        case CorElementType.Restriction:
        case CorElementType.DefaultValueMarker:
        case CorElementType.EncodedSignatureArgument:
        case CorElementType.InteropMaxDescNonMscorlibType:
        case CorElementType.InteropNonMscorlibType:
        case CorElementType.InteropMaxDescType:
        case CorElementType.InteropVariantType:
        case CorElementType.InteropFirstInvalidType:
        case CorElementType.InteropType:
        case CorElementType.NativeFnPtrMaxDescType:
        case CorElementType.Cmod_SignatureNotUsed:
        case CorElementType.Cmod_Optional:
        case CorElementType.Cmod_Required:
        case CorElementType.Cmod_Internal:
        case CorElementType.MaxValid_Modifier:
        case CorElementType.Unknown_Modifier:
        case CorElementType.Next:
        case CorElementType.Unhandled1:
        case CorElementType.Unhandled2:
        case CorElementType.SystemType:
        case CorElementType.SelfType:
        case CorElementType.Handle:
        case CorElementType.Sanity:
        case CorElementType.Serialization:
        case CorElementType.RunDisplayType:
        case CorElementType.DiagTypeHandle:
        case CorElementType.Padding:
        case CorElementType.Force_Int32:
        default:
          throw new ArgumentOutOfRangeException(nameof(corElementType), corElementType, "Unexpected element type");
        // TypedByReference, function pointers and the Object element kind are rejected the same
        // way as the default case.
        case CorElementType.TypedByReference:
        case CorElementType.FunctionPointer:
        case CorElementType.Object:
          throw new ArgumentOutOfRangeException(nameof(corElementType), corElementType, "Unexpected element type");
      }
    }

    /// <summary>
    /// Unlike CreateObject, this returns the object role without passing it through the decorator
    /// factory. The type must be a CorReifiedType, or the cast throws.
    /// </summary>
    public IObjectValueRole<ICorValue> CreateObjectRole(IValueReference<ICorValue> reference, IReifiedType<ICorValue> type,
      IValueFetchOptions creationOptions, bool boxing)
    {
      return new CorObjectValueRole(reference, (CorReifiedType) type, creationOptions, MetadataLiteInvocator, this);
    }

    public bool IsValid(ICorValue value)
    {
      return value.IsValid();
    }

    private IObjectValueRole<ICorValue> CreateObject([NotNull] IValueReference<ICorValue> reference, [NotNull] CorReifiedType reifiedType,
                                                     [NotNull] IValueFetchOptions options)
    {
      // Builds the plain object role for ordinary classes and structs, which is then handed to the
      // decorator factory.
      var valueRole = new CorObjectValueRole(reference, reifiedType, options, MetadataLiteInvocator, this);

      // The decorator factory's result is returned in place of the plain role.
      return ObjectValueRoleDecoratorFactory.Decorate(valueRole);
    }

    private IStringValueRole CreateString(IValueReference<ICorValue> value, CorReifiedType reifiedType, IValueFetchOptions options)
    {
      return new CorStringValueRole(value, reifiedType, ValueServicesFacade, options);
    }

    public IArrayValueRole<ICorValue>? CreateArray(IValueReference<ICorValue> arrayReference, CorReifiedType reifiedType, IValueFetchOptions options)
    {
      // Array roles are the only roles built here that receive the metadata lite provider.
      return new CorArrayValueRole(arrayReference, reifiedType, myMetadataLiteProvider, options, ValueServicesFacade);
    }
  }
}
