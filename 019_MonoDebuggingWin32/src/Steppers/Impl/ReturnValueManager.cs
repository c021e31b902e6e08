using System.Threading;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  /// <summary>The values that functions returned to the frame a step ended in.</summary>
  public static class ReturnValueManager
  {
    /// <summary>The value a function returned, named after the function when its metadata is known.</summary>
    public class ReturnValueReference : SimpleValueReference<ICorValue>
    {
      private readonly CorDebuggerSession mySession;
      private readonly ICorDebugFunction myFunction;

      public ReturnValueReference([NotNull] ICorValue value, [NotNull] ICorDebugFunction function, [NotNull] CorDebuggerSession session,
        IStackFrame frame, IValueRoleFactory<ICorValue> roleFactory)
        : base(value, null, "Function", ValueOriginKind.Other, ValueFlags.None, frame, roleFactory)
      {
        mySession = session;
        myFunction = function;
      }

      /// <summary>"Type.Method" of the function; null when the session holds no metadata for it.</summary>
      [CanBeNull]
      public string TryGetFunctionPresentation(CancellationToken token)
      {
        token.ThrowIfCancellationRequested();
        var method = myFunction.GetMethodInfo(mySession);
        return method == null ? null : $"{method.OwnerType.Type.Name}.{method.Method.Name}";
      }
    }
  }
}
