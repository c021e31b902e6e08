using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.Utils;

public static partial class ICorDebugThreadUtil
{
public static CorDebugThreadState GetDebugState([NotNull] this ICorDebugThread thread)
{
  thread.GetDebugState(out CorDebugThreadState state).AssertSucceeded("thread.GetDebugState(&state)");
  return state;
}

public static CorDebugUserState GetUserState([NotNull] this ICorDebugThread thread)
{
  thread.GetUserState(out CorDebugUserState state).AssertSucceeded("thread.GetUserState(&state)");
  return state;
}
}
