/*
 * Wraps a debuggee type mirror as a reified type for the shared type system. The base class gets
 * the mirror's lite metadata form, the base type is reified again through the same universe, and
 * reads and writes of static fields go straight to the mirror.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.TypeSystem
{
  /// <summary>A debuggee type over its type mirror: static fields are read and written by the runtime.</summary>
  public class SoftReifiedType : ReifiedTypeBase<Value>
  {
    private readonly SoftTypeUniverse myTypeUniverse;

    public SoftReifiedType(TypeMirror type, SoftTypeUniverse typeUniverse, IValueServicesFacade<Value> valueServices,
      IMetadataLiteInvocator<Value> invocator, IDebuggingHelper<Value> debuggingHelper)
      : base(type.ToLite(), typeUniverse, valueServices, invocator, debuggingHelper)
    {
      TypeMirror = type;
      // Kept so that Base can reify the base type through the same universe and its services.
      myTypeUniverse = typeUniverse;
    }

    public TypeMirror TypeMirror { get; }

    /// <summary>
    /// Null when the mirror has no base type, because the universe's GetReifiedType returns null
    /// for a null mirror.
    /// </summary>
    public override IReifiedType Base => myTypeUniverse.GetReifiedType(TypeMirror.BaseType);

    /// <summary>
    /// The field must be this engine's lite field; any other implementation fails the cast with an
    /// InvalidCastException.
    /// </summary>
    protected override Value DoReadStaticField(IMetadataFieldLite field, IStackFrame frame, IValueFetchOptions options) =>
      TypeMirror.GetValue(((SoftMetadataFieldLite) field).FieldInfoMirror);

    protected override void WriteStaticField(IMetadataFieldLite field, Value newValue, IStackFrame originatingFrame, IValueFetchOptions options) =>
      TypeMirror.SetValue(((SoftMetadataFieldLite) field).FieldInfoMirror, newValue);
  }
}
