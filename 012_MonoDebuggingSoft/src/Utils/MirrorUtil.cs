using System;
using System.Collections.Generic;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Soft.CallStacks;

namespace Mono.Debugging.Soft.Utils
{
  public static class MirrorUtil
  {
    /// <summary>
    /// Runs the fallback when the runtime protocol is older than the given version, for example
    /// fallback on 2.14 when 2.15 is asked.
    /// </summary>
    public static TResult WithFallbackByVersion<TMirror, TResult>(this TMirror mirror, (int major, int minor) version, Func<TMirror, TResult> executeIfSupported, Func<TMirror, TResult> fallback)
      where TMirror : IMirror =>
      !mirror.VirtualMachine.Version.AtLeast(version.major, version.minor) ? fallback(mirror) : executeIfSupported(mirror);
  
    /// <summary>A null reference: the runtime sends it as a primitive without a value.</summary>
    public static bool IsNull(this Value value) => value is PrimitiveValue { Value: null };

    public static bool IsDelegate(this TypeMirror type) =>
      type != null && (type.FullName == "System.Delegate" || type.BaseType.IsDelegate());

    /// <summary>The elements of a fixed-size buffer that the runtime sends as one primitive; null for any other primitive.</summary>
    public static Array PrimitiveAsFixedElementFieldSafe(this PrimitiveValue primitive) => primitive.Value as Array;

    /// <summary>The value as the mirror kind the caller needs; a value error with the message when it is another.</summary>
    public static T AsStrong<T>(this Value value, string message) where T : Value =>
      value as T ?? throw ValueErrors.ValueError(message);
  
    /// <summary>Like the method's, a type's generic arguments are asked for from protocol 2.15 on; an empty list before.</summary>
    public static IReadOnlyList<TypeMirror> GetGenericArgumentsSafe(this TypeMirror type) =>
      type.VirtualMachine.Version.AtLeast(2, 15) && type.IsGenericType ? type.GetGenericArguments() : EmptyList<TypeMirror>.ReadOnly;

    /// <summary>A primitive or struct boxed in the frame's domain, for a slot of a reference type; any other value as it is.</summary>
    public static Value BoxIfNeeded(this Value value, IStackFrame frame, SoftDebuggerSession session) =>
      value is PrimitiveValue { Value: not null } or StructMirror ? frame.GetSoftFrame().Domain.CreateBoxedValue(value) : value;
  }
}
