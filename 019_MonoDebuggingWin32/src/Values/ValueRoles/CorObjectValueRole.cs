/*
 * Implements the object role for class and value-type values on the Win32 CorDebug backend. Field
 * reads go through an ICorDebugObjectValue fetched from the value reference on each access, using
 * the reified type's class and the field's metadata token, with one retry after warming up the
 * type; field writes reuse that read path. Base-type roles share the same value reference, and
 * array blob reads lazily produce fixed references at consecutive indices from the value's
 * address.
 */
using System;
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Debugger.CorApi.Utilities;
using JetBrains.UI.Interop;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;
using Mono.Debugging.Win32.Values.ValueReferences;
using IReifiedType = Mono.Debugging.TypeSystem.IReifiedType;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  public class CorObjectValueRole : ObjectValueRoleBase<ICorValue>
  {
    private readonly IValueReference<ICorValue> myValueReference;
    private readonly CorReifiedType myReifiedType;

    public CorObjectValueRole(IValueReference<ICorValue> valueReference, CorReifiedType reifiedType,
      IValueFetchOptions creationOptions, IMetadataLiteInvocator<ICorValue> invocator,
      IValueRoleFactory<ICorValue> roleFactory)
      : base(valueReference, reifiedType, creationOptions, invocator, roleFactory)
    {
      // Element types other than CLASS and VALUETYPE throw here, so every instance wraps one of
      // those two.
      if (reifiedType.CorType.Type() is not (CorElementType.CLASS or CorElementType.VALUETYPE))
        throw new InvalidOperationException("Object role can be created only for CLASS or VALUETYPE");

      myValueReference = valueReference;
      myReifiedType = reifiedType;
    }

    /// <summary>
    /// Fetched again with the creation options on each access and not cached, so a retry queries a
    /// fresh object value.
    /// </summary>
    private ICorDebugObjectValue ObjectValue =>
      myValueReference.GetValue(CreationOptions).Value.Unwrap()
        .QIThrowError<ICorDebugObjectValue>("The value is not an object");

    public override IObjectValueRole<ICorValue> Base
    {
      get
      {
        IReifiedType baseReifiedType = myReifiedType.Base;
        // Returns null at the top of the type hierarchy; otherwise the new role reads the same
        // value as its base type.
        if (baseReifiedType is null) return null;
      
        return new CorObjectValueRole(myValueReference,
          (CorReifiedType)baseReifiedType, CreationOptions, Invocator, RoleFactory);
      }
    }
    
    public override ICorValue GetFieldValue(IMetadataFieldLite metadataField)
    {
      var jetMetadataField = ((JetMetadataFieldLite)metadataField).MetadataField;
      var corClass = myReifiedType.CorType.GetClass();
      int result = ObjectValue.GetFieldValue(corClass, jetMetadataField.Token.Value, out var value);
      // For these three results the type is warmed up from the originating frame and the read is
      // tried once more.
      if (CorHResultUtil.IsOneOfHResults(result, HResults.CORDBG_E_CLASS_NOT_LOADED, 
            HResults.E_FAIL, HResults.CORDBG_E_STATIC_VAR_NOT_AVAILABLE))
      {
        myReifiedType.WarmUpType(myValueReference.OriginatingFrame, CreationOptions);
        result = ObjectValue.GetFieldValue(corClass, jetMetadataField.Token.Value, out value);
      }

      // Failure codes still present after the retry are turned into field read errors with
      // specific messages; other failures go to the generic check below.
      if (result == -2146233597 || result == -2147467259)
        throw ValueErrors.FieldReadError(
          "Debugger failed to read the field value because its type has not been loaded yet");
      if (result == -2146233534)
        throw ValueErrors.FieldReadError("The field was added via Edit and Continue after the class was loaded");

      CorHResultUtil.ThrowIfFailed(result, "Failed to read field value", ValueErrors.FieldReadError);
      return SimpleCorValue.Create(value);
    }

    public override void SetFieldValue(IMetadataFieldLite metadataField, ICorValue newValue)
    {
      // The write goes through the current field value, and newValue's value is copied into it.
      ICorValue fieldValue = this.GetFieldValue(metadataField);
      newValue.Value.CopyTo(fieldValue.Value);
    }

    public override long UniqueId
    {
      get
      {
        // A failed address query gives -1 as the identifier instead of throwing.
        if (ObjectValue.GetAddress(out var address).FAILED())
          return -1;

        return (long)address;
      }
    }
    
    public override IEnumerable<IValueReference<ICorValue>> ReadAsArrayBlobOf<T>(IValueFetchOptions options,
      int countItemsToRead)
    {
      // Nothing here runs until the iterator is first advanced, and then the address and the
      // element type are resolved once for all items.
      ulong pointer = ValueReference.GetValue(options).Value.GetAddress();
      IValueFactory<ICorValue> valueFactory = ((CorDebuggerSession)ValueReference.OriginatingFrame.DebuggerSession)
        .TypeUniverse.ValueServices.ValueFactory;
      var session = (CorDebuggerSession)ValueReference.OriginatingFrame.DebuggerSession;
      // The element type is looked up by typeof(T).FullName; NotNull throws if the type universe
      // has no such type.
      IMetadataTypeLite type = session.TypeUniverse
        .GetReifiedType(ValueReference.OriginatingFrame, typeof(T).FullName)
        .NotNull("session.TypeUniverse.GetReifiedType(ValueReference.OriginatingFrame, typeof(T).FullName)").MetadataType;
      
      // A count of zero or below yields no items; each item is a reference at index i from the
      // same base pointer.
      for (int i = 0; i < countItemsToRead; i++)
        yield return new CorFixedValueReference<T>(pointer,
          ValueReference, RoleFactory, valueFactory, ValueReference.OriginatingFrame, i, type);
    }
  }
}
