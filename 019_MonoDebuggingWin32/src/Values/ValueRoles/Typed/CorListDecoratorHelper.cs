/*
 * Finds the backing items array of a list object by reading the debuggee heap directly instead of
 * evaluating code in the debuggee. GetItemsArray looks up the field named _items in the object's
 * type, takes its offset, adds it to the object's address, resolves the array found there through
 * the heap view and returns it as an array role. Each step returns null when it cannot go on, for
 * example when heap view is unsupported or the role is not heap-backed.
 */
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.List;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.HeapView;
using Mono.Debugging.Win32.Utils;
using System;
using System.Linq;

namespace Mono.Debugging.Win32.Values.ValueRoles.Typed
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorListDecoratorHelper : IListDecoratorHelper<ICorValue>
  {
    [Injected]
    public IHeapView HeapView { get; set; }

    public IArrayValueRole<ICorValue>? GetItemsArray(ListDecorator<ICorValue> decorator, IValueFetchOptions evaluationOptions)
    {
      if (!HeapView.IsSupported) return null;

      if (decorator.ValueRole is not CorObjectHeapRole role) return null;

      var corFieldOffset = GetItemsCorField(role);
      if (corFieldOffset is null) return null;

      // The field offset is added to the object's exact address, so an object at 0x1000 with
      // _items at offset 8 gives 0x1008. That sum is passed with the Array element kind to
      // GetExactAddress to obtain the array's address.
      var address = HeapViewUtil.GetExactAddress(role.HeapReference.ExactValueAddress + corFieldOffset.Value.offset, JetBrains.Debugger.CorApi.ComInterop.CorElementType.Array, role.HeapReference.Process);
      // Yields null when the heap view returns anything other than an ICorValue reference at that
      // address.
      if (HeapView.GetAtAddress(address, default) is not IValueReference<ICorValue> arrayValueReference) return null;

      return arrayValueReference.AsArray(evaluationOptions);
    }

    [CanBeNull]
    private static JetBrains.Debugger.CorApi.ComInterop.COR_FIELD? GetItemsCorField([NotNull] CorObjectHeapRole role)
    {
      var metadataField = GetItemsMetadataField(role);
      return metadataField != null ? role.GetCorField(metadataField) : null;
    }

    [CanBeNull]
    private static IMetadataFieldLite? GetItemsMetadataField([NotNull] CorObjectHeapRole role) => role.ReifiedType.MetadataType.GetFields().FirstOrDefault(x => x.Name == "_items");
  }
}
