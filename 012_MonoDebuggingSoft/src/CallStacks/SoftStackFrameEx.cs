using System.IO;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.SymReaders;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Soft.CallStacks
{
  /// <summary>The runtime's frame behind a frame of this engine's call stacks, and what the frame's properties tell of it.</summary>
  public static class SoftStackFrameEx
  {
    public static StackFrame GetSoftFrame(this Client.CallStacks.IStackFrame frame) => ((Backend.CallStacks.IStackFrame<StackFrame>) frame).Frame;

    public static AppDomainMirror GetSoftAppDomain(this Client.CallStacks.IStackFrame frame) => frame.GetSoftFrame().Domain;

    public static MethodMirror GetMethodMirror(this Backend.CallStacks.IStackFrame<StackFrame> frame) => frame.Frame.Method;

    /// <summary>The frame's method, file and span; without the end position only its start is given.</summary>
    public static SourceLocation GetSourceLocation(this StackFrame frame, SoftDebuggerSession session, bool withEndPosition) =>
      new SourceLocation(frame.Method.Name,
        string.IsNullOrEmpty(frame.FileName) ? null : new SymbolUrl(frame.FileName, new SymbolModuleInfo(frame.Method.DeclaringType.Module.ModuleVersionId)),
        frame.LineNumber, frame.ColumnNumber, withEndPosition ? frame.EndLineNumber : 0, withEndPosition ? frame.EndColumnNumber : 0);

    /// <summary>The language of the frame's source file by its extension; "IL" without one.</summary>
    public static string GetLanguage(this StackFrame frame) => Path.GetExtension(frame.FileName ?? "").ToLowerInvariant() switch
    {
      ".cs" => "C#",
      ".fs" => "F#",
      ".vb" => "VB",
      _ => "IL"
    };

    /// <summary>A method the debugger steps over and doesn't show: marked hidden from the debugger.</summary>
    public static bool IsHidden(this StackFrame frame) =>
      frame.Method.GetCustomAttributes(true).Any(attribute => attribute.Constructor.DeclaringType.FullName == "System.Diagnostics.DebuggerHiddenAttribute");

    public static bool HasDebugInfo(this StackFrame frame) => !string.IsNullOrEmpty(frame.FileName);

    public static string TryGetFullModuleName(this StackFrame frame) => frame.Method.DeclaringType.Module.FullyQualifiedName;

    public static string GetPresentationMethodName(this StackFrame frame, SoftDebuggerSession session) => frame.Method.Name;

    public static string TryGetTypeName(this StackFrame frame, SoftDebuggerSession session) => frame.Method.DeclaringType.Name;

    public static string TryGetNamespace(this StackFrame frame) => frame.Method.DeclaringType.Namespace;

    public static StackFrameKind GetKind(this StackFrame frame) => frame.IsNativeTransition ? StackFrameKind.NativeFrame : StackFrameKind.ILFrame;

    /// <summary>Code of the user's assemblies, or of any when the session names none, is the user's; other code is external.</summary>
    public static ExternalCodeInfo GetExternalCodeInfo(this StackFrame frame, SoftDebuggerSession session) =>
      session.UserAssemblyNames == null || session.UserAssemblyNames.Contains(frame.Method.DeclaringType.Assembly.GetName().Name)
        ? ExternalCodeInfo.UserCode
        : ExternalCodeInfo.ExternalCode;
  }
}
