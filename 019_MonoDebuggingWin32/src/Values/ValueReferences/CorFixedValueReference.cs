/*
 * Reads and writes one element of a fixed buffer of unmanaged TElement values directly in the
 * debuggee's memory. The constructor works out the element's address once. GetValue reads a
 * TElement at that address and wraps it as a primitive value. SetValue converts an incoming
 * primitive to TElement and writes it back to the same address.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.Threads;
using System;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Win32.Values.ValueReferences
{
  public class CorFixedValueReference<TElement> :FixedArrayValueReference<ICorValue>
    where TElement : unmanaged

  {
    private readonly ulong myAddress;

    public unsafe CorFixedValueReference(ulong addressOfArray, IValueReference parent, IValueRoleFactory<ICorValue> factory, IValueFactory<ICorValue> valueFactory,
                                         IStackFrame stackFrame, int index, [CanBeNull] IMetadataTypeLite type) :
                                           base(factory, parent, valueFactory, stackFrame, index, type)
    {
      // The element size comes from TElement itself: with TElement int (4 bytes) and index 3, the
      // element lies at addressOfArray + 12.
      var elementSize = (ulong) sizeof(TElement);
      myAddress = addressOfArray + elementSize * (ulong) index;
    }

    public override bool IsWriteable => true;

    public override void SetValue(ICorValue value, IValueFetchOptions options)
    {
      // The incoming value must expose ICorDebugGenericValue. Its result is converted to TElement
      // with Convert.ChangeType, so a long holding 300 becomes an int 300, and a number that does
      // not fit TElement makes ChangeType throw.
      var val = (TElement) Convert.ChangeType(
                                              value.Value.QI<ICorDebugGenericValue>().NotNull("value.Value.QI<ICorDebugGenericValue>()")
                                                   .GetValue(),
                                              typeof(TElement));
      // Writes straight to the debuggee's memory, so no cached copy needs resetting afterwards.
      Process.WriteValueToMemory(myAddress, val);
    }

    /// <summary>
    /// The process is looked up through the session's active thread on each access rather than
    /// being stored.
    /// </summary>
    private ICorDebugProcess Process => ((IThread<ICorThread>) OriginatingFrame.DebuggerSession.ActiveThread).Thread.CorDebugThread.GetProcess();

    public override ICorValue GetValue(IValueFetchOptions options)
    {
      // Every read goes to memory afresh, so a write made through SetValue shows up on the next
      // GetValue.
      return ValueFactory.CreatePrimitive(OriginatingFrame, options, Process.ReadValue<TElement>(myAddress));
    }
  }
}
