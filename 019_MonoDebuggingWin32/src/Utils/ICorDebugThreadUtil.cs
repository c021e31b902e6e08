/*
 * Extension helpers over debugger thread interfaces, used with a CorDebuggerSession to read
 * blocking objects, find the active IL frame and its symbol method, remap a stopped frame when its
 * function's version numbers differ, and derive a thread's display name and managed id.
 * UpdateTopFrameIfChanged builds on the frame helpers, must run on the session's main queued-task
 * thread, and blocks by pumping that queue until the remap completes. Name and managed id both
 * come from reading fields of the thread's runtime object through metadata. GetFriendlyThreadName,
 * GetManagedThreadId and IsMainThread therefore share one lookup, and that lookup yields null on
 * any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Threading;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Utils;

public static partial class ICorDebugThreadUtil
{
/// <summary>
/// Shared logger; GetThreadNameAndManagedId writes the exceptions it swallows here.
/// </summary>
public static ILogger Log = Logger.GetLogger(typeof(ICorDebugThreadUtil));

public static IEnumerable<CorDebugBlockingObject> GetBlockingObjects([NotNull] this ICorDebugThread4 thread)
{
  var hresult = thread.GetBlockingObjects(out ICorDebugBlockingObjectEnum objectEnum);
  hresult.AssertSucceeded("thread.GetBlockingObjects()");

  // A failed enumeration request is asserted above; otherwise the enum is materialized by repeated
  // Next calls, so an empty enum gives an empty list.
  return objectEnum.ToList((ICorDebugBlockingObjectEnum cloned, uint count, CorDebugBlockingObject[] values, out uint fetched) => cloned.Next(count, values, out fetched));
}

/// <summary>
/// Non-throwing form of GetActiveFrameInformation: both outs start null, and false is returned when
/// there is no active frame, the frame is not an IL frame, or no symbol method is found.
/// activeIlFrame can still be non-null when false is returned, because it is set before the symbol
/// lookup.
/// </summary>
public static bool TryGetActiveFrameInformation([NotNull] this ICorDebugThread thread, [NotNull] CorDebuggerSession session, [CanBeNull] out ICorDebugILFrame activeIlFrame, [CanBeNull] out IManagedSymbolMethod met)
{
  ICorDebugFrame activeFrame = thread.NotNull().TryGetActiveFrame();

  activeIlFrame = null;
  met = null;

  if (activeFrame == null)
    return false;

  activeIlFrame = activeFrame.QI<ICorDebugILFrame>();

  if (activeIlFrame == null)
    return false;

  var currentFunction = activeIlFrame.GetFunction();
  var module = currentFunction.GetModule();
  var md = session.GetModuleSymbols(module);

  // Symbols may be missing for the module (md is null) or for the method; both cases leave met
  // null.
  met = md?.GetSymbolMethod(currentFunction, SymbolsSourceType.All);

  return met != null;
}

/// <summary>
/// Throwing form: raises NotSupportedException when the active frame is not an IL frame, or when
/// its function has no symbol method in the module's symbols.
/// </summary>
public static (ICorDebugILFrame ActiveFrame, IManagedSymbolMethod Symbol) GetActiveFrameInformation(this ICorDebugThread thread, CorDebuggerSession session)
{
  ICorDebugFrame activeFrame = thread.NotNull().GetActiveFrame();
  ICorDebugILFrame activeIlFrame = activeFrame.QI<ICorDebugILFrame>();

  if (activeIlFrame == null)
  {
    throw new NotSupportedException("There is no active frame on the stack");
  }

  if (activeIlFrame == null)
  {
    throw new NotSupportedException("The active frame is not a managed function");
  }

  var currentFunction = activeIlFrame.GetFunction();
  var module = currentFunction.GetModule();
  var met = session.GetModuleSymbols(module)?.GetSymbolMethod(currentFunction, SymbolsSourceType.All);

  if (met == null)
  {
    throw new NotSupportedException("The active frame does not support moving of an instruction pointer");
  }

  return (activeIlFrame, met);
}

/// <summary>
/// Remaps the thread's top IL frame when its function's version number differs from its current
/// version number, returning true once the remap completes. Returns false without resuming anything
/// when there is no frame or symbols, the numbers match, or no leaf remapping data exists. Example:
/// GetVersionNumber 3 and GetCurrentVersionNumber 2 make it look up remapping data for version 3 at
/// the frame's IL offset.
/// </summary>
public static bool UpdateTopFrameIfChanged(this ICorDebugThread thread, CorDebuggerSession session)
{
  // Must run on the session's main task thread, because the method later pumps that same queue
  // while it waits.
  session.QueuedTasks.AssertMainThread();

  if (!thread.TryGetActiveFrameInformation(session, out var activeFrame, out var met))
    return false;

  var currentFunction = activeFrame.GetFunction();
  var module = currentFunction.GetModule();
  var mvid = session.AppDomainsManager.GetOrCreateModuleInfo(module).Mvid;
  var token = met.Token;
  uint offset = activeFrame.GetIPAndMappingResult().Item1;
  uint newFunctionVersionNumber = currentFunction.GetVersionNumber();
  uint currentVersionNumber = currentFunction.GetCurrentVersionNumber();
  var needsToUpdateFrame = currentVersionNumber != newFunctionVersionNumber;

  if (!needsToUpdateFrame)
    return false;

  uint threadId = thread.GetThreadId();

  // Only leaf remapping data is accepted; missing or non-leaf data is logged and the frame is left
  // unchanged.
  if (!session.ActiveStatementsRemappingManager.TryGetNewRemappingData(mvid, token, (int)offset, (int)newFunctionVersionNumber, out var rdata) || !rdata.IsLeaf)
  {
    session.Logger.Error($"Failed to get new remapping data for " +
              $"{nameof(mvid)}: {mvid}, " +
              $"{nameof(token)}: {token}, " +
              $"{nameof(offset)}, {offset}, " +
              $"versionNumber: {newFunctionVersionNumber}");
    return false;
  }

  session.Logger.Verbose("Start Remap function");
  var ready = false;

  // Returns false, so it stays subscribed, for another function's token or while the versions
  // still differ. Returns true for the expected remap, which ends the AdviseUntil subscription.
  bool onRemapComplete(CorFunctionRemapCompleteEventArgs e)
  {
    if (e.Function.GetToken() != token)
    {
      session.Logger.Error($"Received unexpected OnFunctionRemapComplete event. Expected token: {token}, actual: {e.Function.GetToken()}");
      return false;
    }

    if (e.Function.GetVersionNumber() != e.Function.GetCurrentVersionNumber())
    {
      session.Logger.Error($"Received unexpected OnFunctionRemapComplete event. VersionNumber = {e.Function.GetVersionNumber()}, CurrentVersionNumber = {e.Function.GetCurrentVersionNumber()}");
      return false;
    }

    session.Logger.Verbose("Remap function ended");

    // Clears Continue so the target is not resumed after this event, and sets the flag the pump
    // loop below is waiting for.
    e.Continue = false;
    ready = true;
    return true;
  }

  // Subscribes before resuming the thread so an immediate remap-complete event cannot be missed;
  // the subscription also ends with the session lifetime.
  session.EventProcessor.OnFunctionRemapCompleteCalled.AdviseUntil(session.Lifetime, onRemapComplete);

  IThread<ICorThread> t = session.ThreadsManager.GetThreadById(threadId);

  // Only this thread is resumed to reach the remap point; timestamps and thread handles are reset
  // afterwards since the target has run.
  session.ThreadsManager.ContinueSingleThreadWithTimeStamp(t);
  session.ResetTimeStampHandlesAndThreads();

  var timeout = TimeSpan.FromMinutes(1);

  // Pumps every queued task type until the handler sets ready; after one minute an exception is
  // thrown instead of returning false.
  if (!session.QueuedTasks.Pump(() => ready, timeout, QueuedDebuggerTaskType.All))
    throw new Exception($"Failed to wait {nameof(session.EventProcessor.OnFunctionRemapCompleteCalled)} for: {timeout}");

  return true;
}

/// <summary>
/// Prefers the explicit managed name, then labels managed id 1 as Main Thread and worker threads as
/// Worker thread; anything else gets an empty string. A failed lookup becomes a (null, null) tuple
/// through default.
/// </summary>
public static string GetFriendlyThreadName(this ICorDebugThread thread, CorDebuggerSession session)
{
  var (explicitThreadName, managedThreadId) = thread.GetThreadNameAndManagedId(session) ?? default;
  if (!explicitThreadName.IsNullOrEmpty())
    return explicitThreadName;

  if (managedThreadId == 1)
    return "Main Thread";

  if (thread.IsWorkerThread())
    return "Worker thread";

  return string.Empty;
}

public static int? GetManagedThreadId(this ICorDebugThread thread, CorDebuggerSession session)
{
  var threadNameAndManagedId = thread.GetThreadNameAndManagedId(session);
  if (threadNameAndManagedId == null)
    return null;
  return threadNameAndManagedId.Value.ManagedId;
}

/// <summary>
/// Any exception is logged and turned into null; null also results when the thread object, its
/// reference or its type info is unavailable.
/// </summary>
public static (string ThreadName, int? ManagedId)? GetThreadNameAndManagedId([NotNull] this ICorDebugThread thread, [NotNull] CorDebuggerSession session)
{
  try
  {
    return Try();
  }
  catch (Exception e)
  {
    Log.Error(e, "Exception in GetThreadName()");
    return null;
  }

  [CanBeNull] (string ThreadName, int? ManagedId)? Try()
  {
    // CORDBG_E_BAD_THREAD_STATE and E_FAIL are treated as no thread object and give null; any
    // other failure HRESULT is asserted.
    var ret = (HResults)thread.GetObject(out ICorDebugValue threadobject);
    if (ret == HResults.CORDBG_E_BAD_THREAD_STATE || ret == HResults.E_FAIL)
      return null;

    ret.Assert("thread.GetObject(out threadobject)");

    var threadobjectReference = threadobject.QI<ICorDebugReferenceValue>();
    if (threadobjectReference == null || threadobjectReference.IsNull())
      return null;

    var exception = threadobjectReference.Dereference().QI<ICorDebugObjectValue>();
    if (exception == null)
      return null;

    // Fields are resolved from the metadata of the object's exact runtime type; without that type
    // info no field can be read.
    var exc = MetadataUtil.GetTypeInfoForMetadataType(exception.GetExactType().GetMetadataType(session));
    if (exc == null)
      return null;


    // A field absent from the type leaves its part of the result null instead of failing the whole
    // lookup.
    var (idField, nameField) = GetIdAndNameFields(exc);

    var managedId = idField == null ? (int?)null : GetThreadManagedId(exception, idField);

    var threadName = nameField == null ? null : GetThreadName(exception, nameField);

    return (threadName, managedId);
  }
}

/// <summary>
/// Matches both known spellings of each backing field and stops scanning as soon as both have been
/// found; either can remain null.
/// </summary>
private static (IMetadataField IdField, IMetadataField NameField) GetIdAndNameFields([NotNull] IMetadataTypeInfo metadataTypeInfo)
{
  IMetadataField idField = null;
  IMetadataField nameField = null;

  foreach (var metadataField in metadataTypeInfo.GetFields())
  {
    switch (metadataField.Name)
    {
      case "m_ManagedThreadId":
      case "_managedThreadId":
        idField = metadataField;
        break;
      case "m_Name":
      case "_name":
        nameField = metadataField;
        break;
    }

    if (idField != null && nameField != null)
      return (idField, nameField);
  }

  return (IdField: idField, NameField: nameField);
}

/// <summary>
/// Reads the given field through the object's class and casts its generic value to int; failures of
/// GetClass or GetFieldValue are asserted.
/// </summary>
private static int GetThreadManagedId([NotNull] ICorDebugObjectValue value, [NotNull] IMetadataField nameField)
{
  value.GetClass(out ICorDebugClass @class).AssertSucceeded("val.GetClass(out @class)");
  value.GetFieldValue(@class, nameField.Token.Value, out ICorDebugValue fieldValue).AssertSucceeded("val.GetFieldValue(val.Class, ((uint)fi.MetadataToken),out fieldValue)");
  return (int)fieldValue.QueryInterface<ICorDebugGenericValue>().GetValue();
}

/// <summary>
/// True only when the managed id is read successfully and equals 1; a failed lookup gives false.
/// </summary>
public static bool IsMainThread(this ICorDebugThread thread, CorDebuggerSession session)
{
  var threadNameAndManagedId = thread.GetManagedThreadId(session);
  return threadNameAndManagedId == 1;
}

public static ICorValue GetActiveException(this ICorDebugThread thread, CorDebuggerSession session)
{
  // Prefers the exception the event processor recorded for this thread and falls back to the
  // thread's current exception.
  ICorDebugValue exp = session.EventProcessor.CorExceptionEventsProcessor.GetExceptionForThread(thread) ?? thread.GetCurrentException();

  if (exp == null)
    return null;

  return SimpleCorValue.Create(exp);
}
}
