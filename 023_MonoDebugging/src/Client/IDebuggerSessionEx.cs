/*
 * Extension helpers for a debugger session and a debugging helper. They run a function with custom
 * notifications switched on or off, react to the core library module being loaded, and obtain a
 * type object for a metadata type, including nested array types.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Events;

namespace Mono.Debugging.Client
{
  public static class IDebuggerSessionEx
  {
    public static T WithCustomNotificationsMode<T>(
      this IDebuggerSession session, 
      bool enabledNotifications, 
      [InstantHandle] Func<T> action)
    {
      // The finally block sets the negation of the requested value whatever the flag held before,
      // and it runs even if action throws.
      session.SetEnableCustomNotification(enabledNotifications);
      try
      {
        return action();
      }
      finally
      {
        session.SetEnableCustomNotification(!enabledNotifications);
      }
    }

    public static void OnCorLibLoaded(this IDebuggerSession session,
      Action<IModuleInfo> action)
    {
      // The handler is not removed here, so action runs for each later module load whose module is
      // the core library.
      session.ModuleLoaded += (_, args) =>
      {
        if (args.ModuleInfo.IsCorLib)
          action(args.ModuleInfo);
      };
    }
  }

  public static class DebuggingHelperEx
  {
    public static TValue GetTypeObject<TValue>(this IDebuggingHelper<TValue> debuggingHelper, 
      IMetadataType metadataType,
      IDictionary<IMetadataTypeParameter, IMetadataType> substitution,
      IStackFrame stackFrame)
      where TValue : class
    {
      // Arrays are unwrapped to their innermost element type while nesting is counted, then
      // rebuilt with MakeArrayType. For example, int[][] gives rank 2: the type object for int is
      // fetched, then wrapped twice. Generic substitution is applied to the element type only.
      if (metadataType is IMetadataArrayType)
      {
        var elementType = metadataType;
        var rank = 0;
        while (elementType is IMetadataArrayType arrayType)
        {
          elementType = arrayType.ElementType;
          rank++;
        }
        elementType = elementType.SubstituteGenericArguments(substitution);

        var result = debuggingHelper.GetTypeObject(stackFrame, elementType);
        for (int i = 0; i < rank; i++)
          result = debuggingHelper.MakeArrayType(stackFrame, result);
        return result;
      }

      return debuggingHelper.GetTypeObject(stackFrame, metadataType.SubstituteGenericArguments(substitution));
    }
  }
}
