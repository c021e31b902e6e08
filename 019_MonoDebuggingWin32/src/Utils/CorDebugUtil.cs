/*
 * Helpers around ICorDebug functions and errors. One runs a call and turns a COMException into a
 * logged warning plus a default value. Others identify a function by its owner type and name
 * through its metadata. The rest map debugger HRESULTs to user-facing messages for failed
 * evaluations and failed set-IP requests.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Interop.WinApi;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Resources;

namespace Mono.Debugging.Win32.Utils
{
  public static class CorDebugUtil
  {
    /// <summary>
    /// Only COMException is caught; any other exception propagates. The warning goes to a logger
    /// named after callName, and defaultValue is returned in place of the result.
    /// </summary>
    public static T CallHandlingComExceptions<T>(Func<T> factory, string callName, T defaultValue = default(T))
    {
      try
      {
        return factory();
      }
      catch (COMException e)
      {
        var log = Logger.GetLogger(callName);
        log.Warn("Exception in {0}: {1}", callName, e.Message);
        
        return defaultValue;
      }
    }

    public static void AssertMTA()
    {
    }

    /// <summary>
    /// True only when the method implements exactly one interface method, that method is MoveNext
    /// of IAsyncStateMachine, and the owner type passes IsHereditaryCompilerGenerated. A method
    /// implementing none or several interface methods returns false.
    /// </summary>
    public static bool IsStateMachineMoveNextMethod([NotNull] this ICorDebugFunction function, [NotNull] CorDebuggerSession session)
    {
      var methodInfo = CorMetadataUtil.GetMethodInfo(function, session);
      if (methodInfo == null || methodInfo.Method?.ImplementedMethods.Count != 1)
        return false;
      var implementedMethod = methodInfo.Method.ImplementedMethods[0];
      if (implementedMethod.Method?.Name == "MoveNext")
        if (implementedMethod.OwnerType?.Type.FullyQualifiedName == "System.Runtime.CompilerServices.IAsyncStateMachine")
          return methodInfo.OwnerType?.IsHereditaryCompilerGenerated() == true;
        
      return false;
    }
    
    /// <summary>
    /// Matches by exact owner full name and method name, so it checks methods declared on
    /// System.Threading.Tasks.Task itself.
    /// </summary>
    public static bool IsTaskMethod([NotNull] this ICorDebugFunction function, string name, [NotNull] CorDebuggerSession session)
    {
      return function.Is("System.Threading.Tasks.Task", name, session);
    }

    /// <summary>
    /// Both names use exact string equality; missing method info, method or owner type gives false.
    /// </summary>
    public static bool Is([NotNull] this ICorDebugFunction function, string typeName, string methodName, [NotNull] CorDebuggerSession session)
    {
      var methodInfo = CorMetadataUtil.GetMethodInfo(function, session);
      if (methodInfo == null)
        return false;
      if (methodInfo.Method?.Name == methodName)
        return methodInfo.OwnerType?.Type.FullyQualifiedName == typeName;
      return false;
    }
    
    /// <summary>
    /// Only the six evaluation-state codes listed produce an exception; every other code yields
    /// null.
    /// </summary>
    [CanBeNull]
    public static EvaluatorException TryConvertToEvalException([NotNull] this ExternalException ex)
    {
      var errorCode = (HResults) ex.ErrorCode;
      string message;
      switch (errorCode)
      {
        case HResults.CORDBG_E_FUNC_EVAL_BAD_START_POINT:
          message = Strings.CorDebugUtil_BadStartingPointToPerformEvaluation;
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_STACK_OVERFLOW:
          message = Strings.CorDebugUtil_ThreadInStackOverflowState;
          break;
        case HResults.CORDBG_E_ILLEGAL_AT_GC_UNSAFE_POINT:
          message = Strings.CorDebugUtil_IsNotGCSafePoint;
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_PROLOG:
          message = Strings.CorDebugUtil_ThreadInProlog;
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_NATIVE_IMPL:
          message = Strings.CorDebugUtil_ThreadInNativeCode;
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_OPTIMIZED_CODE:
          message = Strings.CorDebugUtil_ThreadInOptimizedCode;
          break;
        default:
          message = null;
          break;
      }
      if (message == null)
        return null;
      // The specific reason is inserted into the general evaluator message format.
      return new EvaluatorException(String.Format(Strings.CorDebugUtil_EvaluatorExceptionMessage, message));
    }

    /// <summary>
    /// Every code gets a message; unlisted codes fall through to a generic text that includes the
    /// HRESULT value.
    /// </summary>
    public static string GetSetIPErrorMessage(int hr)
    {
      string str;
      switch ((HResults)hr)
      {
        case HResults.CORDBG_E_CANT_SET_IP_INTO_FINALLY:
          str = Strings.CorDebugUtil_SetIpIntoFinallyBlock;
          break;
        case HResults.CORDBG_E_CANT_SET_IP_OUT_OF_FINALLY:
        case HResults.CORDBG_E_CANT_SET_IP_OUT_OF_FINALLY_ON_WIN64:
          str = Strings.CorDebugUtil_SetIpOutOfFinallyBlock;
          break;
        case HResults.CORDBG_E_CANT_SET_IP_INTO_CATCH:
          str = Strings.CorDebugUtil_SetIpIntoCatchBlock;
          break;
        case HResults.CORDBG_E_CANT_SET_IP_OUT_OF_CATCH_ON_WIN64:
          str = Strings.CorDebugUtil_SetIpOutOfCatchBlock;
          break;
        case HResults.CORDBG_E_SET_IP_NOT_ALLOWED_ON_NONLEAF_FRAME:
          str = Strings.CorDebugUtil_SetIpNonLeafFrame;
          break;
        case HResults.CORDBG_E_SET_IP_IMPOSSIBLE:
          str = Strings.CorDebugUtil_SetIpImpossible;
          break;
        case HResults.CORDBG_E_CANT_SETIP_INTO_OR_OUT_OF_FILTER:
          str = Strings.CorDebugUtil_SetIpIntoOrOutOfFilter;
          break;
        case HResults.CORDBG_E_SET_IP_NOT_ALLOWED_ON_EXCEPTION:
          str = Strings.CorDebugUtil_SetIpNotAllowedOnException;
          break;
        // These success-range codes are treated as set-IP problems too and share the
        // bad-sequence-point message.
        case HResults.CORDBG_S_BAD_START_SEQUENCE_POINT:
        case HResults.CORDBG_S_BAD_END_SEQUENCE_POINT:
          str = Strings.CorDebugUtil_BadSequencePoint;
          break;
        case HResults.CORDBG_S_INSUFFICIENT_INFO_FOR_SET_IP:
          str = Strings.CorDebugUtil_SetIpInsufficientInfo;
          break;
        default:
          str = string.Format(Strings.CorDebugUtil_SetIpUnexpectedError, (HResults)hr);
          break;
      }
      return str;
    }
  }
}
