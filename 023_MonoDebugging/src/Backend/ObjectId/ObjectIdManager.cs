/*
 * Manages user-chosen labels (object IDs) for debuggee objects, keyed by the address that Support
 * reports for each object. Two maps are kept in step: a bidirectional map between label and
 * address, and a map from address to the handle-backed user variable reference that Support
 * creates, strong or weak. MakeObjectId adds entries to both maps. Removal disposes the handle,
 * drops both entries and notifies the registered listeners. RefreshHandles re-reads every
 * reference to follow objects whose address changed and drops the ones that can no longer be read.
 * Lookups by name also resolve aliases from the fetch options to existing labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.dataStructures;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.ObjectId;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.ObjectId
{
  [DebuggerSessionComponent]
  public class ObjectIdManager<TValue> : IObjectIdManager<TValue>
    where TValue : class
  {
    [Injected]
    internal IUserObjects<TValue> UserObjects { get; set; }

    [Injected]
    internal IDebuggerSessionInternal DebuggerSession { get; set; }

    [Injected]
    public IObjectIdSupport<TValue> Support { get; protected internal set; }

    public ObjectIdManager(ILogger logger)
    {
      Logger = logger;
    }

    /// <summary>
    /// Goes through GetReferenceValueAndAddress, so it throws for values Support cannot mark. It
    /// returns null when the address has no label.
    /// </summary>
    public string GetObjectId(TValue value)
    {
      var data = GetReferenceValueAndAddress(value);
      if (myAddressToReference.TryGetValue(data.Item2, out var reference))
        return reference.Label;
      return null;
    }

    public ILogger Logger { get; }

    public ICollection<string> AllMarkers => myLabelToAddress.LeftKeys;

    /// <summary>
    /// Reads the raw value with the given options and lets Support decide. ValueException and
    /// EvaluatorException during the read count as unsupported instead of propagating, and
    /// non-TValue values are always unsupported.
    /// </summary>
    public bool IsValueSupported(IValue value, IValueFetchOptions options)
    {
      if (value.DeclaredType?.IsByRef == true)
      {
        // Don't mark ref-types.
        // Because all operations with mark-values produce TValue,
        // but for IValue the correct operation is SetValue.
        // Although we could read TValue as IValueReference and the retrieve and overwrite the value.
        return false;
      }

      // Raw value is needed to compute GC-handle.
      // All we needed, is to get Address,
      // but interface IValue doesn't allow get address without creating new value instance.
      if (value is IValue<TValue> wrapperValue)
      {
        try
        {
          return Support.IsValueSupported(wrapperValue.ValueReference.GetValue(options));
        }
        catch (ValueException)
        {
          return false;
        }
        catch (EvaluatorException)
        {
          return false;
        }
      }

      return false;
    }

    /// <summary>
    /// Same decision as IsValueSupported, but the read uses the session's EvaluationOptions because
    /// no options are passed in.
    /// </summary>
    public bool IsValueReferenceSupported(IValueReference valueReference)
    {
      if (valueReference.DeclaredType?.IsByRef == true)
      {
        // Don't mark ref-types.
        // Because all operations with mark-values produce TValue,
        // but for IValueReference the correct operation is SetValue.
        // Although we could provide this variable Reference.SetValue.
        return false;
      }

      if (valueReference is IValueReference<TValue> reference)
      {
        try
        {
          return Support.IsValueSupported(reference.GetValue(DebuggerSession.EvaluationOptions));
        }
        catch (ValueException)
        {
          return false;
        }
        catch (EvaluatorException)
        {
          return false;
        }
      }

      return false;
    }

    /// <summary>
    /// Both public overloads reject inputs that are not of the TValue kind with
    /// InvalidOperationException before anything is marked.
    /// </summary>
    public string MakeObjectId(IValue value, string label, bool isStrongReference)
    {
      IValueReference<TValue> reference = GetValueReference(value);
      return MakeObjectId(label, isStrongReference, reference);
    }

    public string MakeObjectId(IValueReference valueReference, string label, bool isStrongReference)
    {
      IValueReference<TValue> reference = GetValueReferenceWithRawValue(valueReference);
      return MakeObjectId(label, isStrongReference, reference);
    }

    /// <summary>
    /// Each address can carry only one label. Marking an address that is already marked throws,
    /// even when the label or the handle strength differs.
    /// </summary>
    private string MakeObjectId(string label, bool isStrongReference, IValueReference<TValue> valueReference)
    {
      (TValue rawReferenceValue, ulong address) = GetReferenceValueAndAddress(valueReference, DebuggerSession.EvaluationOptions);
      if (myAddressToReference.ContainsKey(address))
        // Actually, we could return the label, but we may have to return two labels: for weak- and strong- references.
        throw new InvalidOperationException("The value is already marked");

      // The handle is created before either map is updated. The returned label is the one the
      // created reference reports.
      var userVariable = Support.CreateReference(rawReferenceValue, label, isStrongReference);
      myAddressToReference[address] = userVariable;
      myLabelToAddress.Add(label, address);

      return userVariable.Label;
    }

    /// <summary>
    /// Finds the label by the value's current address and throws when that address is unmarked.
    /// </summary>
    public void RemoveObjectId(IValue value)
    {
      IValueReference<TValue> reference = GetValueReference(value);
      var data = GetReferenceValueAndAddress(reference, DebuggerSession.EvaluationOptions);
      ulong address = data.Item2;

      if (!myLabelToAddress.TryGetLeftByRight(address, out var label))
        throw new InvalidOperationException($"Value with address {address} is not found");

      DisposeAndRemoveReference(address, label);
    }

    public void RemoveObjectId(string label)
    {
      if (!myLabelToAddress.TryGetRightByLeft(label, out var address))
        throw new InvalidOperationException("The label " + label + " doesn't exist");

      DisposeAndRemoveReference(address, label);
    }

    /// <summary>
    /// A failure while disposing the handle is only logged, so the entries are still removed and
    /// listeners still notified.
    /// </summary>
    private void DisposeAndRemoveReference(ulong address, string label)
    {
      if (!myAddressToReference.TryGetValue(address, out var watchValue))
        throw new InvalidOperationException($"The value with address {address} is not found");

      try
      {
        watchValue.DisposeHandle();
      }
      catch (Exception exception)
      {
        Logger.Warn(exception, $"Exception while disposing user variable {label}");
      }

      myAddressToReference.Remove(address);
      myLabelToAddress.RemoveMapping(label, address);

      NotifyObjectIdRemoved(label);
    }

    /// <summary>
    /// Listeners are called synchronously in registration order; an exception from one stops the
    /// rest and reaches the caller.
    /// </summary>
    private void NotifyObjectIdRemoved(string label)
    {
      foreach (IObjectIdListener objectIdListener in myObjectIdListeners)
      {
        objectIdListener.OnObjectIdRemoved(label);
      }
    }

    /// <summary>
    /// Returns null for unsupported values, so unlike GetObjectId(TValue) it does not throw for
    /// them.
    /// </summary>
    public string GetObjectId(IValue value, IValueFetchOptions options)
    {
      if (!IsValueSupported(value, options))
        return null;

      var reference = GetValueReference(value);
      return GetObjectId(reference, options);
    }

    public string GetObjectId(IValueReference valueReference)
    {
      if (!IsValueReferenceSupported(valueReference))
        return null;

      var reference = GetValueReferenceWithRawValue(valueReference);
      return GetObjectId(reference, DebuggerSession.EvaluationOptions);
    }

    /// <summary>
    /// Looks up by the value's current address. An object that moved is not found until
    /// RefreshHandles has updated its entry.
    /// </summary>
    private string GetObjectId(IValueReference<TValue> reference, IValueFetchOptions options)
    {
      var (_, address) = GetReferenceValueAndAddress(reference, options);

      if (myAddressToReference.TryGetValue(address, out IUserVariableReference<TValue> userObject))
        return userObject.Label;

      return null;
    }

    /// <summary>
    /// Worked case: label A is at 100 and label B at 200. A moves to 200 and B moves to 300.
    /// Processing A removes A@100 and queues A@200. Processing B still finds its own reference at
    /// 200, removes it and queues B@300. The second loop then writes A@200 and B@300.
    /// </summary>
    public void RefreshHandles()
    {
      Logger.Trace("Refreshing handles...");

      var movedReferences = new List<(string, ulong, IUserVariableReference<TValue>)>();
      // Iterates over a snapshot because entries are removed inside the loop.
      foreach ((string label, ulong oldAddress) in myLabelToAddress.ToList())
      {
        Logger.Trace($"Processing object id (label {label}, address {oldAddress})");

        IUserVariableReference<TValue> reference = myAddressToReference[oldAddress];
        try
        {
          TValue value = reference.GetValue(DebuggerSession.EvaluationOptions);
          var newAddress = Support.GetAddress(value);

          // Moved entries are added back only after every label has been processed, so an object
          // that moves onto an address another label still holds does not overwrite that entry.
          if (oldAddress != newAddress)
          {
            Logger.Trace($"New address: {newAddress}");
            myLabelToAddress.RemoveMapping(label, oldAddress);
            myAddressToReference.Remove(oldAddress);
            movedReferences.Add((label, newAddress, reference));
          }
        }
        catch (Exception)
        {
          Logger.Trace($"The user value {label} may become invalid. Removing it.");
          // Any failure reading the value or its address disposes the handle, removes the label
          // and notifies listeners.
          DisposeAndRemoveReference(oldAddress, label);
        }
      }

      // Re-adding keeps the same label and reference object under the new address; listeners are
      // not notified of moves.
      foreach ((string movedLabel, ulong movedAddress, IUserVariableReference<TValue> movedReference) in movedReferences)
      {
        myLabelToAddress.Add(movedLabel, movedAddress);
        myAddressToReference[movedAddress] = movedReference;
      }
    }

    private IValueReference<TValue> GetValueReference(IValue value)
    {
      if (!(value is IValue<TValue> inp))
        throw new InvalidOperationException($"Value of type {value.GetType()}");

      return inp.ValueReference;
    }

    private IValueReference<TValue> GetValueReferenceWithRawValue(IValueReference valueReference)
    {
      if (!(valueReference is IValueReference<TValue> iValueReference))
        throw new InvalidOperationException($"Value of type {valueReference.GetType()}");

      return iValueReference;
    }

    private (TValue, ulong address) GetReferenceValueAndAddress(
      IValueReference<TValue> valueReference, IValueFetchOptions options)
    {
      using (PerfStatCookie.MeasureScope("GetReferenceValueAndAddress"))
      {
        TValue referenceValue = valueReference.GetValue(options);
        return GetReferenceValueAndAddress(referenceValue);
      }
    }

    /// <summary>
    /// Rejects values Support cannot mark, so every address stored in the maps comes from a
    /// supported value.
    /// </summary>
    private (TValue, ulong) GetReferenceValueAndAddress(TValue value)
    {
      if (!Support.IsValueSupported(value))
        throw new InvalidOperationException("The value cannot be marked");

      ulong address = Support.GetAddress(value);
      return (value, address);
    }

    /// <summary>
    /// Returns the marked references followed by one wrapper per alias whose target label exists.
    /// An object reached through an alias therefore appears twice: once under its label and once
    /// under the alias name.
    /// </summary>
    public IEnumerable<IValueReference<TValue>> GetAllObjects(IValueFetchOptions options)
    {
      var values = myAddressToReference.Values.ToList();
      var aliasedValues = new List<IValueReference<TValue>>();

      foreach (KeyValuePair<string, string> nameAlias in options.NameAliases)
      {
        var valueReference = GetObjectByAliasName(nameAlias.Key, options);
        if (valueReference != null)
          aliasedValues.Add(valueReference);
      }


      return values.Concat(aliasedValues);
    }

    /// <summary>
    /// A label takes precedence over an alias of the same name. An unknown name falls back to alias
    /// lookup, which returns null when nothing matches.
    /// </summary>
    public IValueReference<TValue> GetObject(string name, IValueFetchOptions options)
    {
      if (myLabelToAddress.TryGetRightByLeft(name, out ulong address))
        return myAddressToReference.GetValueSafe(address);

      return GetObjectByAliasName(name, options);
    }

    public IReadOnlyList<ObjectIdInfo> GetExistingLabelsAndAddresses()
    {
      return myLabelToAddress.Select(ToObjectIdInfo).ToIReadOnlyList();
    }

    /// <summary>
    /// Three outcomes: null for by-ref values, non-TValue values or read failures; 0 for values
    /// Support cannot mark; otherwise the address cast to long. The cast is unchecked, so an
    /// address of 0xFFFFFFFFFFFFFFFF becomes -1.
    /// </summary>
    public long? GetAddress(IValue value, IValueFetchOptions options)
    {
      if (value.DeclaredType?.IsByRef == true)
      {
        // Don't mark ref-types.
        // Because all operations with mark-values produce TValue,
        // but for IValue the correct operation is SetValue.
        // Although we could read TValue as IValueReference and the retrieve and overwrite the value.
        return null;
      }

      if (!(value is IValue<TValue> wrapperValue))
      {
        return null;
      }

      try
      {
        var rawValue = wrapperValue.ValueReference.GetValue(options);
        if (!Support.IsValueSupported(rawValue))
          return 0L;
        return (long)GetReferenceValueAndAddress(wrapperValue.ValueReference, options).address;
      }
      catch (ValueException)
      {
        return null;
      }
      catch (EvaluatorException)
      {
        return null;
      }
    }

    /// <summary>
    /// Presents a labelled reference under an alias name. Only Label and DefaultName come from the
    /// alias; everything else, including DisposeHandle, is forwarded to the wrapped reference.
    /// </summary>
    class AliasValueReferenceWrapper : IUserVariableReference<TValue>
    {
      [NotNull] private readonly IUserVariableReference<TValue> myWrappedValue;


      public AliasValueReferenceWrapper([NotNull] IUserVariableReference<TValue> wrappedValue,
                                        [NotNull] string label)
      {
        myWrappedValue = wrappedValue;
        Label = label;
      }

      public IDebuggerHierarchyObject Parent => myWrappedValue.Parent;

      #region Wrapped entries

      public IMetadataTypeLite DeclaredType => myWrappedValue.DeclaredType;

      public string DefaultName => Label;

      public IValueRole GetPrimaryRole(IValueFetchOptions options) => myWrappedValue.GetPrimaryRole(options);

      public TValue GetValue(IValueFetchOptions options) => myWrappedValue.GetValue(options);

      public bool IsWriteable => myWrappedValue.IsWriteable;

      public void SetValue(TValue value, IValueFetchOptions options) => myWrappedValue.SetValue(value, options);

      public ValueOriginKind OriginKind => myWrappedValue.OriginKind;

      public ValueFlags DefaultFlags => myWrappedValue.DefaultFlags;

      public IStackFrame OriginatingFrame => myWrappedValue.OriginatingFrame;

      public IValueRoleFactory<TValue> RoleFactory => myWrappedValue.RoleFactory;

      public string Label { get; }

      public bool IsStrongHandle => myWrappedValue.IsStrongHandle;

      public void DisposeHandle() => myWrappedValue.DisposeHandle();

      #endregion
    }


    /// <summary>
    /// The listener is removed when the lifetime terminates. Registering the same listener twice
    /// adds it twice, so it is notified twice.
    /// </summary>
    public void RegisterObjectIdListener(IObjectIdListener listener, Lifetime lifetime)
    {
      myObjectIdListeners.Add(listener);
      lifetime.OnTermination(() =>
      {
        myObjectIdListeners.Remove(listener);
      });
    }

    /// <summary>
    /// When no reference exists for the address, the error is logged and the entry is reported as a
    /// strong reference.
    /// </summary>
    private ObjectIdInfo ToObjectIdInfo(KeyValuePair<string, ulong> pair)
    {
      bool isStrongReference = true;
      if (myAddressToReference.TryGetValue(pair.Value, out var reference))
      {
        isStrongReference = reference.IsStrongHandle;
      }
      else
      {
        Logger.Error($"Can't get reference for label {pair.Key} (address = {pair.Value})");
      }

      return new ObjectIdInfo(pair.Key, pair.Value, isStrongReference);
    }

    /// <summary>
    /// Aliases map a name to a label. For example, with NameAliases {"x": "obj1"} and obj1 marked,
    /// this returns a wrapper named "x" over obj1's reference.
    /// </summary>
    private IValueReference<TValue> GetObjectByAliasName(string name, IValueFetchOptions options)
    {
      if (options.NameAliases.ContainsKey(name))
      {
        var alias = options.NameAliases[name];

        // While compiling conditional breakpoint its aliases may not be resolved yet.
        // So eliminate that aliases here.
        // Also it may be logpoint in compiled methods, and its aliases may not to be resolved.
        if (myLabelToAddress.TryGetRightByLeft(alias, out var address))
        {
          return new AliasValueReferenceWrapper(myAddressToReference.GetValueSafe(address), name);
        }
      }

      return null;
    }

    private readonly List<IObjectIdListener> myObjectIdListeners = new List<IObjectIdListener>();

    /// <summary>
    /// Each label maps to one address and back. Every address here is also a key in
    /// myAddressToReference; MakeObjectId, DisposeAndRemoveReference and RefreshHandles update both
    /// maps together.
    /// </summary>
    private readonly BidirectionalMapOnDictionary<string, ulong> myLabelToAddress =
      new BidirectionalMapOnDictionary<string, ulong>();

    /// <summary>
    /// Keyed by the address Support reported when the object was marked or last refreshed.
    /// </summary>
    private readonly Dictionary<ulong, IUserVariableReference<TValue>> myAddressToReference =
      new Dictionary<ulong, IUserVariableReference<TValue>>();
  }
}
