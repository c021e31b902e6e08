/*
 * Picks the role object through which the debugger shows and works with a runtime value, based on
 * the kind of mirror that a value reference yields. The session container injects the invocator,
 * value services, decorator factory and type universe as properties, so they must be set before
 * any call. GetPrimaryRole reads the value once, resolves its reified type, and switches over
 * null, array, string, object, struct, pointer, primitive and void. CreateObjectRole builds an
 * object role for a reference and, when asked, first wraps it in a boxing reference.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.TypeSystem;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Soft.Values.ValueReferences;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftValueRoleFactory : IValueRoleFactory<Value>
  {
    [Injected]
    public IMetadataLiteInvocator<Value> MetadataLiteInvocator { get; [UsedImplicitly]protected internal set; }

    [Injected]
    public IValueServicesFacade<Value> ValueServicesFacade { get; [UsedImplicitly]protected internal set; }

    [Injected]
    public ObjectValueRoleDecoratorFactory<Value> ObjectValueRoleDecoratorFactory { get; [UsedImplicitly]protected internal set; }

    [Injected]
    public SoftTypeUniverse TypeUniverse { get; [UsedImplicitly]protected internal set; }

    public IValueRole GetPrimaryRole(IValueReference<Value> value, IValueFetchOptions options)
    {
      var softValue = value.GetValue(options);
      var reifiedType = TypeUniverse.GetReifiedType(softValue.Type);

      switch (softValue)
      {
        // Null is tested first because a null reference arrives as a primitive without a value and
        // would otherwise take the primitive branch.
        case { } when softValue.IsNull():
          return new NullReferenceRole<Value>(value, reifiedType, options);

        // The array and string cases must stay ahead of the object case, since the switch takes
        // the first match and those mirrors are also object mirrors.
        case ArrayMirror _:
          return new SoftArrayValueRole(value, reifiedType, ValueServicesFacade, options);

        case StringMirror _:
          return new SoftStringValueRole(value, reifiedType, options, this);

        case ObjectMirror _:
          // A boxed primitive held as an object gets a primitive-style role and a delegate gets
          // its own role; only other objects pass through the decorator factory.
          if (softValue.Type.IsPrimitive)
            return new SoftBoxedInObjectPrimitiveValueRole(value, reifiedType, options, this);
          if (softValue.Type.IsDelegate())
            return new SoftDelegateValueRole(value, reifiedType, options, MetadataLiteInvocator, this);
          var softObjectRole = new SoftObjectValueRole(value, reifiedType, options, MetadataLiteInvocator, this);
          return ObjectValueRoleDecoratorFactory.Decorate(softObjectRole);

        case StructMirror _:
          if (softValue.Type.IsPrimitive)
            return new SoftBoxedInStructPrimitiveValueRole(value, reifiedType, options, this);
          return new SoftStructValueRole(value, reifiedType, options, MetadataLiteInvocator, this);

        case PointerValue _:
          return new SoftPointerValueRole(value, reifiedType, options, this);

        case PrimitiveValue primitive: {
          var fixedArrayFromPrimitive = primitive.PrimitiveAsFixedElementFieldSafe();
          // A fixed-size buffer arrives as one primitive holding an array; the role shows only its
          // first element, as a primitive of the element type in a simple reference on the same
          // frame.
          if (fixedArrayFromPrimitive is not null)
          {
            var stackFrame = value.OriginatingFrame;
            var elementType = primitive.Type.GetElementType();
            var valueReference = new SimpleValueReference<Value>(new PrimitiveValue(elementType.VirtualMachine, fixedArrayFromPrimitive.GetValue(0)), stackFrame, this);
            var reifiedTypeFromElement = TypeUniverse.GetReifiedType(elementType);
            return new SoftPrimitiveValueRole(valueReference, reifiedTypeFromElement, options, this);
          }
          else
            return new SoftPrimitiveValueRole(value, reifiedType, options, this);
        }

        case VoidValue _:
          return new VoidValueRole(reifiedType);

        default:
          // Any other mirror kind raises an exception instead of getting a guessed role.
          throw new ArgumentOutOfRangeException(nameof(softValue));
      }
    }

    public IObjectValueRole<Value> CreateObjectRole(IValueReference<Value> reference, IReifiedType<Value> type, IValueFetchOptions creationOptions, bool boxing)
    {
      // With boxing, the role reads through a BoxingValueReference, so it sees a boxed object, and
      // unlike the non-boxing role it is not decorated.
      if (boxing)
        return new SoftObjectValueRole(new BoxingValueReference(reference), type, creationOptions, MetadataLiteInvocator, this);
      var softObjectRole = new SoftObjectValueRole(reference, type, creationOptions, MetadataLiteInvocator, this);
      return ObjectValueRoleDecoratorFactory.Decorate(softObjectRole);
    }

    public bool IsValid(Value value) => true;
  }
}
