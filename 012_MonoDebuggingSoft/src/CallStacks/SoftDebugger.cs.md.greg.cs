/*
 * Supplies soft-debugger stack frame data to the session's call-stack machinery: frame properties,
 * source ranges, mixed-mode extensions and values, for ordinary and async frames. For an ordinary
 * frame, SoftStackFramePropertiesProvider finds the module's symbols through the session's
 * AppDomainsManager and picks the sequence point at the frame's IL offset. It writes that point's
 * location back onto the frame and then builds a StackFrameProperties from it. Mixed-mode
 * extensions carry the method name in Mono runtime style and are produced only when the session is
 * mixed mode. Native-transition frames skip symbol lookup and value providing, and the async
 * properties provider returns null for properties and ranges.
 */
#nullable enable
using System;
using Mono.Debugger.Soft;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Lifetimes;
using Debugger.Common;
using Debugger.Common.Ranges;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.CallStacks.Async;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Soft.MetadataLite;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API.Formatting;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Utils;
using Mono.Debugging.Backend;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.CallStacks
{
  /// <summary>
  /// Holds one method name, which both properties providers below attach to a frame only in
  /// mixed-mode sessions.
  /// </summary>
  public record SoftMixedModeStackFrameExtension(string MethodNameInMonoRuntimeStyle) : IStackFrameExtension;

  public static class SoftMixedModeUtils
  {
    /// <summary>
    /// The mirror is converted to its lite metadata form by ToLite and then formatted by
    /// FormatMonoCLR.
    /// </summary>
    public static SoftMixedModeStackFrameExtension CreateStackFrameExtension(MethodMirror methodMirror) => 
      new(GetMethodNameInMonoRuntimeStyle(methodMirror));

    /// <summary>
    /// Invariant: methodmirror is not null.
    /// </summary>
    private static string GetMethodNameInMonoRuntimeStyle(MethodMirror methodMirror) => 
      MetadataMethodTypeLiteFormattingEx.FormatMonoCLR(MetadataLite.SoftMetadataLite.MirrorsToLite.ToLite(methodMirror));
  }

  /// <summary>
  /// Registered as a session component for SoftDebuggerType.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftStackFramePropertiesProvider : IStackFramePropertiesProvider<StackFrame>,
                                                  IStackFrameExtensionProvider<StackFrame>
  {
    /// <summary>
    /// Used for module info lookup, source location, and method and type name presentation.
    /// </summary>
    private readonly SoftDebuggerSession mySession;

    /// <summary>
    /// Set by injection after construction and read only when ExtraPresentation is built, so it
    /// must be in place before GetFrameProperties runs.
    /// </summary>
    [Injected]
    public PrioritizedMembersManager PrioritizedMembersManager { get; protected internal set; }

    [Injected]
    public IValueServicesFacade<Value> ValueServicesFacade { get; protected internal set; }

    public SoftStackFramePropertiesProvider([NotNull] SoftDebuggerSession session)
    {
      mySession = session;
    }

    /// <summary>
    /// Matches only the plain backend frame type; async frames go to
    /// SoftAsyncFramePropertiesProvider.
    /// </summary>
    public bool IsApplicable(IStackFrame<StackFrame> frame)
    {
      return frame is Mono.Debugging.Backend.CallStacks.StackFrame<StackFrame>;
    }

    public IStackFrameProperties GetFrameProperties(IStackFrame<StackFrame> frame, FramePropertiesCalculationOptions options)
    {
      return CreateStackFrameProperties(frame, options.SymbolsSourceType);
    }

    public IEnumerable<IStackFrameExtension> GetFrameExtensions(IStackFrame<StackFrame> frame)
    {
      // Non-mixed sessions get an empty sequence, so no Mono-style name is computed.
      if (frame.DebuggerSession.IsMixedMode is false) return [];

      var methodMirror = frame.GetMethodMirror();
      IStackFrameExtension result = SoftMixedModeUtils.CreateStackFrameExtension(methodMirror);

      return [result];
    }

    /// <summary>
    /// UpdateLocation runs before the constructor arguments are evaluated, so any of those calls
    /// that read the frame's location see the one taken from symbols.
    /// </summary>
    private StackFrameProperties CreateStackFrameProperties(IStackFrame<StackFrame> stackFrame,
                                                            SymbolsSourceType symbolsSourceType)
    {
      StackFrame frame = stackFrame.Frame;

      // A native-transition frame gets no symbol lookup; with a null point, UpdateLocation does
      // nothing and GetFrameOrigin falls back to external-code info.
      IManagedSequencePoint? currentSequencePoint =
        frame.IsNativeTransition ? null : GetCurrentSequencePoint(frame, symbolsSourceType);

      UpdateLocation(frame, currentSequencePoint);


      return new StackFrameProperties(GetFrameOrigin(frame, currentSequencePoint),
                                      frame.GetSourceLocation(mySession, true),
                                      frame.ILOffset,
                                      frame.GetLanguage(),
                                      false,
                                      false,
                                      false,
                                      false,
                                      frame.IsHidden(),
                                      frame.HasDebugInfo(),
                                      frame.TryGetFullModuleName(),
                                      frame.GetPresentationMethodName(mySession),
                                      frame.TryGetTypeName(mySession),
                                      frame.TryGetNamespace(),
                                      frame.GetKind(),
                                      true,
                                      (uint)frame.Method.MetadataToken)
      {
        ExtraPresentation = stackFrame.GetFrameExtraPresentation(PrioritizedMembersManager, ValueServicesFacade)
      };
    }

    /// <summary>
    /// The origin comes from the sequence point's document. When there is no point, or the document
    /// maps to Unknown, the frame's external-code info decides instead; a frame whose document
    /// reports a known origin keeps that origin.
    /// </summary>
    private StackFrameOrigin GetFrameOrigin(
      StackFrame frame,
      [CanBeNull] IManagedSequencePoint currentSequencePoint)
    {
      StackFrameOrigin? origin = currentSequencePoint?.Document.Origin.ToFrameOrigin();
      if (!origin.HasValue || origin == StackFrameOrigin.Unknown)
        return frame.GetExternalCodeInfo(mySession).ToFrameOrigin();

      // Here origin always has a value, so the Unknown default is never used.
      return origin.GetValueOrDefault(StackFrameOrigin.Unknown);
    }

    /// <summary>
    /// Hidden sequence points have no source position to show, so the frame keeps whatever location
    /// it already had.
    /// </summary>
    private static void UpdateLocation(StackFrame frame,
                                       [CanBeNull] IManagedSequencePoint currentSequencePoint)
    {
      if (currentSequencePoint is null || currentSequencePoint.IsHidden) return;

      var symbolUrl = currentSequencePoint.Document.Url;

      // The document's origin URL and checksum go with the start and end line and column of the
      // point.
      frame.SetLocation(symbolUrl.OriginUrl,
                        currentSequencePoint.StartLine, currentSequencePoint.StartColumn,
                        currentSequencePoint.EndLine, currentSequencePoint.EndColumn,
                        currentSequencePoint.Document.Checksum);
    }

    /// <summary>
    /// Walks from the method's declaring type to its module, gets the module info (created on first
    /// use), and asks its symbols for the method by metadata token and the requested symbol source.
    /// Returns null when no method symbols are found.
    /// </summary>
    [CanBeNull]
    private IManagedSequencePoint GetCurrentSequencePoint(StackFrame frame,
                                                          SymbolsSourceType symbolsSourceType)
    {
      var methodMirror = frame.Method;

      var moduleMirror = methodMirror.DeclaringType.Module;
      var moduleInfo = mySession.AppDomainsManager.GetOrCreateModuleInfo(moduleMirror);

      var method = moduleInfo.Symbols.GetMethod((uint)methodMirror.MetadataToken, symbolsSourceType, false);

      return method?.GetSequencePoint((uint)frame.ILOffset, true);
    }

    [NotNull]
    private IEnumerable<IManagedSequencePoint> GetSequencePoints(StackFrame frame,
                                                                 SymbolsSourceType symbolsSourceType)
    {
      // Returns the shared empty list rather than null, keeping the NotNull contract for callers
      // such as GetFrameRange.
      if (frame.IsNativeTransition) return EmptyList<IManagedSequencePoint>.Instance;

      var methodMirror = frame.Method;

      var moduleMirror = methodMirror.DeclaringType.Module;
      var moduleInfo = mySession.AppDomainsManager.GetOrCreateModuleInfo(moduleMirror);

      // Unlike GetCurrentSequencePoint, no third argument is passed here.
      var method = moduleInfo.Symbols.GetMethod((uint)methodMirror.MetadataToken, symbolsSourceType);

      return method?.SequencePoints ?? EmptyList<IManagedSequencePoint>.Instance;
    }

    /// <summary>
    /// The range is computed over every sequence point of the frame's method, not just the current
    /// one.
    /// </summary>
    public PositionSpan? GetFrameRange(IStackFrame<StackFrame> frame, FramePropertiesCalculationOptions options)
    {
      var allSequencePoints = GetSequencePoints(frame.Frame, options.SymbolsSourceType);
      return allSequencePoints.GetMethodRange();
    }
  }

  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftStackFrameValuesProvider : GenericFrameValuesProvider<StackFrame, Value>
  {
    private readonly SoftDebuggerSession mySession;

    public SoftStackFrameValuesProvider([NotNull] SoftDebuggerSession session, ILogger logger)
      : base(logger)
    {
      mySession = session;
    }

    /// <summary>
    /// Adds the native-transition exclusion on top of the base class's own check.
    /// </summary>
    public override bool IsApplicable(IStackFrame<StackFrame> frame)
    {
      return base.IsApplicable(frame) && !frame.Frame.IsNativeTransition;
    }
  }
}

namespace Mono.Debugging.Soft.CallStacks.Async
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftAsyncFramePropertiesProvider : IStackFramePropertiesProvider<StackFrame>,
                                                  IStackFrameExtensionProvider<StackFrame>
  {
    /// <summary>
    /// Claims only async frames, the counterpart of the check in SoftStackFramePropertiesProvider.
    /// </summary>
    public bool IsApplicable(IStackFrame<StackFrame> frame)
    {
      return frame is AsyncStackFrame<StackFrame>;
    }

    public IStackFrameProperties GetFrameProperties(IStackFrame<StackFrame> frame,
                                                    FramePropertiesCalculationOptions options)
    {
      // No properties are built for async frames here.
      return null;
    }

    public IEnumerable<IStackFrameExtension> GetFrameExtensions(IStackFrame<StackFrame> frame)
    {
      // Same mixed-mode rule as for ordinary frames: an empty sequence unless the session is mixed
      // mode.
      if (frame.DebuggerSession.IsMixedMode is false) return [];

      var methodMirror = frame.GetMethodMirror();
      IStackFrameExtension result = SoftMixedModeUtils.CreateStackFrameExtension(methodMirror);

      return [result];
    }

    public PositionSpan? GetFrameRange(IStackFrame<StackFrame> frame, FramePropertiesCalculationOptions options)
    {
      // No source range is computed for async frames.
      return null;
    }
  }

  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftAsyncFramesProvider : AsyncFramesProviderBase<StackFrame, Value>
  {
    public SoftAsyncFramesProvider(ILogger logger)
      : base(logger)
    {
    }

    /// <summary>
    /// Always false, so this provider never reports any frame as a MoveNext method.
    /// </summary>
    protected override bool IsFrameMoveNextMethod(IStackFrame<StackFrame> frame)
    {
      return false;
    }
  }

  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftAsyncFrameValuesProvider : AsyncFrameValuesProvider<StackFrame, Value>
  {
    /// <summary>
    /// Stored from the constructor and not read by any code in this class.
    /// </summary>
    private readonly SoftDebuggerSession mySession;

    public SoftAsyncFrameValuesProvider([NotNull] SoftDebuggerSession session, ILogger logger)
      : base(logger)
    {
      mySession = session;
    }
  }
}
