/*
 * Wraps a backend value reference as a debugger value entity for the UI. Key text, value text and
 * child entities are all produced by the injected renderers, while the primary role, name,
 * declared type and writeability are read straight from the wrapped reference. Child enumeration
 * depends on the primary role, and writing copies the raw value out of another value from the same
 * backend.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.TypeArguments;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Backend.Values
{
  /// <summary>
  /// The debugger shows the reference's default name for instances, so watch windows show the
  /// variable name rather than the type.
  /// </summary>
  [DebuggerDisplay("{" + nameof(ValueReference) + ".DefaultName}")]
  internal class Value<TValue> : IValue<TValue>, IWriteableValue
    where TValue : class
  {
    private static readonly ILogger ourLog = Logger.GetLogger(typeof(Value<TValue>));
    private readonly IValueRoleFactory<TValue> myValueRoleFactory;
    private readonly IValueRenderers<TValue> myRenderers;
    private readonly IValueMetadataProvider<TValue> myMetadataProvider;

    public Value(IValueReference<TValue> valueReference,
      IValueRoleFactory<TValue> valueRoleFactory,
      IValueRenderers<TValue> renderers,
      IValueMetadataProvider<TValue> metadataProvider)
    {
      myValueRoleFactory = valueRoleFactory;
      myRenderers = renderers;
      myMetadataProvider = metadataProvider;
      ValueReference = valueReference;
    }

    /// <summary>
    /// Only the key is rendered from the bare reference; value text and children get the whole
    /// wrapper so the renderers can reach its role and child values.
    /// </summary>
    IValueKeyPresentation IValueEntity.GetKeyPresentation(IPresentationOptions options, CancellationToken token)
    {
      return myRenderers.PresentKey(ValueReference, options, token);
    }

    IValuePresentation IValueEntity.GetValuePresentation(IPresentationOptions options, CancellationToken token)
    {
      return myRenderers.PresentValue(this, options, token);
    }

    IEnumerable<IValueEntity> IValueEntity.GetChildren(IPresentationOptions options, CancellationToken token)
    {
      return myRenderers.GetChildren(this, options, token);
    }

    public IValueReference<TValue> ValueReference { get; }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      // The role lookup is timed through a perf measurement scope, which is disposed even if the
      // lookup throws.
      using (PerfStatCookie.MeasureScope(nameof(GetPrimaryRole)))
      {
        return ValueReference.GetPrimaryRole(options);
      }
    }

    /// <summary>
    /// Resetting is delegated to the reference, so any state it holds is cleared and later role or
    /// value requests are computed again.
    /// </summary>
    public void ResetCache()
    {
      ValueReference.Reset();
    }

    /// <summary>
    /// Children exist only when the primary role can enumerate child references; any other role
    /// yields an empty sequence rather than null.
    /// </summary>
    public IEnumerable<IValueReference<TValue>> GetChildValues(IValueFetchOptions options)
    {
      var valueRole = GetPrimaryRole(options);

      if (valueRole is IChildReferencesEnumerator<TValue> childOwner)
        return childOwner.GetChildReferences();
      return Enumerable.Empty<IValueReference<TValue>>();
    }

    public string SimpleName => ValueReference.DefaultName;

    public IMetadataTypeLite DeclaredType => ValueReference.DeclaredType;

    public bool IsWriteable => ValueReference.IsWriteable;

    /// <summary>
    /// Read-only references are rejected before the new value's type is checked. Only a value of
    /// the same TValue backend is accepted: its raw value is fetched with the same options and
    /// written into this reference. Any other kind of value throws InvalidOperationException.
    /// </summary>
    public void SetValueFrom(IValue newValue, IValueFetchOptions options)
    {
      if (!IsWriteable)
        throw ValueErrors.ReadOnlyReference("The value is read-only");
      if (newValue is IValue<TValue> valueOfSameBackendType)
      {
        ValueReference.SetValue(valueOfSameBackendType.ValueReference.GetValue(options), options);
        return;
      }

      throw new InvalidOperationException($"New value of type {newValue.GetType()} is not supported");
    }
  }
}
