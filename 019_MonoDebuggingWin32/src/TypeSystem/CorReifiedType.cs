/*
 * Represents a debuggee type as both its lite metadata and its ICorDebugType, and reads and writes
 * that type's static fields through the debugging API. A literal field is read from metadata. Any
 * other field is read by its token through GetStaticFieldValue, with one retry after the type is
 * loaded when the runtime reports it unavailable and target invocation is allowed. Writes fetch
 * the field's current value and copy the new value into it.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Utils;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.Utilities;
using JetBrains.Interop.WinApi;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.TypeSystem {
  public class CorReifiedType : ReifiedTypeBase<ICorValue> {
    private readonly CorTypeUniverse myTypeUniverse;

    private readonly Mono.Debugging.MetadataLite.Services.IMetadataLiteInvocator<ICorValue>
      myInvocator;

    private readonly IDebuggingHelper<ICorValue> myDebuggingHelper;

    public ICorDebugType CorType { get; }

    public CorReifiedType(
      IMetadataTypeLite metadataType,
      ICorDebugType type,
      CorTypeUniverse typeUniverse,
      IValueServicesFacade<ICorValue> valueServices,
      Mono.Debugging.MetadataLite.Services.IMetadataLiteInvocator<ICorValue> invocator,
      IDebuggingHelper<ICorValue> debuggingHelper
    ) : base(metadataType, typeUniverse, valueServices, invocator, debuggingHelper) {
      CorType = type;
      myTypeUniverse = typeUniverse;
      myInvocator = invocator;
      myDebuggingHelper = debuggingHelper;
    }

    public override IReifiedType Base {
      get {
        // Only classes and value types have a base here; arrays, pointers and other element kinds
        // return null without calling GetBase.
        CorElementType elementType = CorType.Type();
        if (elementType != CorElementType.ELEMENT_TYPE_CLASS &&
            elementType != CorElementType.ELEMENT_TYPE_VALUETYPE)
          return null;
        CorHResultUtil.ThrowIfFailed(
          CorType.GetBase(out ICorDebugType baseType),
          "Failed to get base type",
          ValueErrors.ValueError);

        // A failed GetBase throws a value error, while a null base, as for System.Object, gives
        // null.
        return baseType == null ? null : myTypeUniverse.GetReifiedType(baseType);
      }
    }

    /// <summary>Touches the type object so the runtime loads the type; only where running debuggee code is allowed.</summary>
    public void WarmUpType(IStackFrame frame, IValueFetchOptions options) {
      if (options.AllowTargetInvoke)
        GetTypeObjectValue(frame, options);
    }

    protected override bool TryReadStaticCtorNoInvokes(
      IMetadataFieldLite field,
      IStackFrame frame,
      IValueFetchOptions options,
      out ICorValue result) {
      result = null;
      if (!(field is JetMetadataFieldLite jetField))
        return false;

      // Tries the interpretation utilities, which may run the static constructor, before the base
      // implementation; fields not backed by Jet metadata return false without trying either.
      if (CorMethodCalls.InterpretUtils.TryGetStaticFieldRunCCtorIfNeeded(
            frame,
            jetField.MetadataField,
            options,
            Logger.GetLogger<CorReifiedType>(),
            out var corValue)) {
        result = CorValue.Create(
          new CorValue.ValueLoader(() => corValue));
        return true;
      }

      return base.TryReadStaticCtorNoInvokes(field, frame, options, out result);
    }

    protected override ICorValue DoReadStaticField(
      IMetadataFieldLite field,
      IStackFrame frame,
      IValueFetchOptions options
    ) {
      // The frame is checked before the literal case, so even a constant field throws when no
      // ICorDebugFrame is available.
      ICorDebugFrame corFrame = CallStacks.StackFrameEx.CorFrame(frame).GetCorDebugFrame();
      if (corFrame == null)
        throw ValueErrors.ValueError("ICorDebugFrame is not available");

      if (field.IsLiteral)
        return IValueFactoryEx.CreateSimple(
          ValueServices.ValueFactory,
          frame,
          options,
          field.GetLiteralValue(),
          field.Type);

      // The cast assumes Jet-backed field metadata; the token value is what GetStaticFieldValue
      // takes as the field identifier.
      MetadataToken fieldToken = ((JetMetadataFieldLite)field).MetadataField.Token;
      var fieldIdx = fieldToken.Value;
      int hresult = CorType.GetStaticFieldValue(fieldIdx, corFrame, out ICorDebugValue fieldValue);
      // These results can mean the type is not yet loaded. GetTypeObjectValue makes the runtime
      // load it, and then the read is retried once, with the second result checked below. Without
      // target invoke the first failure is thrown.
      if (CorHResultUtil.IsOneOfHResults(hresult, HResults.CORDBG_E_CLASS_NOT_LOADED,
            HResults.E_FAIL, HResults.CORDBG_E_STATIC_VAR_NOT_AVAILABLE)
          && options.AllowTargetInvoke) {
        GetTypeObjectValue(frame, options);
        hresult = CorType.GetStaticFieldValue(fieldIdx, corFrame, out fieldValue);
      }

      CorHResultUtil.ThrowIfFailed(
        hresult, "Failed to read static field", ValueErrors.FieldReadError);
      return SimpleCorValue.Create(fieldValue);
    }

    protected override void WriteStaticField(
      IMetadataFieldLite field,
      ICorValue newValue,
      IStackFrame originatingFrame,
      IValueFetchOptions options) {
      // Reading the field first gives its storage and may trigger the same load-and-retry; the new
      // value is then copied into that location.
      ICorDebugValue fieldValue = ReadStaticField(field, originatingFrame, options).Value;
      newValue.Value.CopyTo(fieldValue, false);
    }
  }
}
