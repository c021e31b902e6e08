/*
 * Extension helpers on ICorDebugType that run code in the debuggee through the session's
 * RuntimeInvoke. CallStaticConstructor finds the type's class constructor in metadata, maps it by
 * token to a function in the type's module and invokes it on the frame's thread.
 * NewObjectNoConstructor allocates an instance without running any constructor. Both use a
 * caller-supplied ICorDebugEval; the allocation path creates one from the frame when none is
 * given.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Metadata;
using Mono.Debugging.TypeSystem.KnownTypes;
using Mono.Debugging.TypeSystem.KnownTypes.Predefined;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Values;

namespace Mono.Debugging.Win32
{
  public static class CorDebugTypeUtil
  {
    public static bool CallStaticConstructor(
      [NotNull] this ICorDebugType corDebugType,
      [NotNull] CorDebuggerSession session,
      [NotNull] IStackFrame stackFrame,
      [NotNull] IValueFetchOptions options,
      [NotNull] ICorDebugEval eval,
      [NotNull] ILogger logger)
    {
      var corType = corDebugType.Type();
      // Only classes and value types go further; any other element type, such as an array or
      // primitive, returns false before metadata is read.
      if (corType != CorElementType.ELEMENT_TYPE_CLASS && corType != CorElementType.ELEMENT_TYPE_VALUETYPE)
      {
        logger.Verbose("Skip ForceLoad type, because type is not class or value type");
        return false;
      }

      var metadataType = corDebugType.GetMetadataType(session);
      logger.Trace($"Trying to ForceLoad type: {metadataType}");

      var metadataTypeInfo = metadataType.GetTypeInfoForMetadataType();
      // A metadata type with no type info also returns false.
      if (metadataTypeInfo == null)
        return false;

      var constructorMethod = metadataTypeInfo.GetMethods().FirstOrDefault(method => method.IsClassConstructor());
      // A type without a class constructor counts as success and returns true, because nothing
      // needs to run.
      if (constructorMethod == null)
      {
        logger.Verbose($"Cannot find static constructor for type {metadataTypeInfo}");
        return true;
      }

      // The constructor's metadata token is turned into a debugger function inside the module that
      // defines the type's class.
      var constructor = corDebugType.GetClass().GetModule().GetFunctionFromToken(constructorMethod.Token.Value);
      var functionCall = new CorStaticConstructorCall(session, constructor, new ICorDebugType[0], stackFrame.CallStack.Thread, options, eval);
      session.RuntimeInvoke(stackFrame, functionCall, options);

      return true;
    }

    public static ICorDebugValue NewObjectNoConstructor(this ICorDebugType corType, IStackFrame<ICorFrame> stackFrame, CorDebuggerSession session, IValueFetchOptions options, ICorDebugEval eval = null)
    {
      if (eval == null)
        eval = stackFrame.CreateEval();

      // The class is resolved in the application domain of the frame's physical adapter, and the
      // cast requires that adapter to be a CorFramePhysicalAdapter.
      var corClass = corType.GetCorTypeClass(session, ((CorFramePhysicalAdapter)stackFrame.ToInternal().PhysicalAdapter).AppDomain);
      var typeParametersOnlyObject = ICorDebugTypeEx.TypeParametersOnlyObject(corType);

      var newObjectNoConstructorCall = new CorNewObjectNoConstructorCall(session, corClass, typeParametersOnlyObject, stackFrame.CallStack.Thread, options, eval);
      return session.RuntimeInvoke(stackFrame, newObjectNoConstructorCall, options);
    }
  }
}
