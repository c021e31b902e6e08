/*
 * Supplies the display properties and source range for async stack frames, which stand for a
 * suspended async method rather than a live thread frame. `GetFrameProperties` asks the async
 * method info provider for details of the frame. When details come back, the location, offset and
 * origin are taken from the sequence point at the await. When they do not, it returns a
 * placeholder that carries only the module name and the frame's function token. `GetFrameRange`
 * works apart from that info: it reads the method's sequence points from the module's managed
 * symbols.
 */
using System;
using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Ranges;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.CallStacks.Async
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorAsyncFramePropertiesProvider : IStackFramePropertiesProvider<Frames.ICorFrame>
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CorAsyncFramePropertiesProvider>();
    
    private readonly CorDebuggerSession mySession;
    private             CorAsyncMethodInfoProvider    myAsyncMethodInfoProvider;
    private             CorExternalCodeInfoProvider   myExternalCodeInfoProvider;

    public CorAsyncFramePropertiesProvider(CorDebuggerSession session, CorAsyncMethodInfoProvider corAsyncMethodInfoProvider, CorExternalCodeInfoProvider externalCodeInfoProvider)
    {
      mySession = session;
      myAsyncMethodInfoProvider = corAsyncMethodInfoProvider;
      myExternalCodeInfoProvider = externalCodeInfoProvider;
    }
    
    
    #region IStackFramePropertiesProvider<Frames.ICorFrame> Members

    /// <summary>
    /// `GetFrameProperties` casts the frame to `AsyncStackFrame` without checking, so callers are
    /// expected to pass only frames for which this returns true.
    /// </summary>
    public bool IsApplicable(Backend.CallStacks.IStackFrame<Frames.ICorFrame> frame)
    {
      return frame is AsyncStackFrame<Frames.ICorFrame>;
    }

    public IEnumerable<IStackFrameExtension> GetFrameExtensions(Backend.CallStacks.IStackFrame<Frames.ICorFrame> frame)
    {
      return Array.Empty<IStackFrameExtension>();
    }

    /// <summary>
    /// Goes from the frame's function to its module and metadata token, then to the module's symbol
    /// reader and the method's sequence points. It returns null when the function cannot be
    /// obtained, the module has no symbols, or the method is not found in them.
    /// </summary>
    public PositionSpan? GetFrameRange(Backend.CallStacks.IStackFrame<Frames.ICorFrame> frame, FramePropertiesCalculationOptions options)
    {
      var corFunction = frame.Frame.GetFunctionSafe();
      if (corFunction == null)
        return null;
      
      var debugModule = corFunction.GetModule();
      var methodToken = corFunction.GetToken();
      var managedSymbolsReader = mySession.GetModuleSymbols(debugModule);
      var managedSymbolMethod = managedSymbolsReader?.GetMethod(methodToken, options.SymbolsSourceType, false);
      if (managedSymbolMethod != null)
        return managedSymbolMethod.SequencePoints.GetMethodRange();

      return null;
    }

    /// <summary>
    /// The cast below depends on `IsApplicable` having accepted the frame. A null result from the
    /// info provider selects the placeholder properties instead of throwing.
    /// </summary>
    public IStackFrameProperties GetFrameProperties(Backend.CallStacks.IStackFrame<Frames.ICorFrame> frame, FramePropertiesCalculationOptions options)
    {
      if (frame == null)
        throw new ArgumentNullException(nameof(frame));
      if (options == null)
        throw new ArgumentNullException(nameof(options));

      var asyncStackFrame = (AsyncStackFrame<Frames.ICorFrame>)frame;
      var asyncMethodInfo = myAsyncMethodInfoProvider.Retrieve(asyncStackFrame, options.SymbolsSourceType);

      return asyncMethodInfo != null
        ? CreateProperties(asyncStackFrame, asyncMethodInfo)
        : CreatePropertiesWithoutAsyncMethodInfo(GetModule(frame), frame);
    }
    #endregion
    
    /// <summary>
    /// Null here is not fatal: the placeholder then shows an empty module name.
    /// </summary>
    [CanBeNull]
    private static ICorDebugModule GetModule([NotNull] Backend.CallStacks.IStackFrame<Frames.ICorFrame> frame)
    {
      var corFunction = frame.Frame.GetFunctionSafe();
      if (corFunction != null)
         return corFunction.GetModule();
      
			ourLogger.Warn("Unable to get ICorDebugFunction");
      return null;
    }
    
    /// <summary>
    /// Builds the frame's properties from the async method info, with the location taken from the
    /// sequence point at the await. Without that sequence point, the document is null and the
    /// lines, columns and offset all become 0, while the names still come from the info.
    /// </summary>
    private IStackFrameProperties CreateProperties([NotNull] Backend.CallStacks.IStackFrame<Frames.ICorFrame> asyncStackFrame, [NotNull] AsyncMethodInfo asyncMethodInfo)
    {
      var origin = GetFrameOrigin(asyncStackFrame, asyncMethodInfo);

      var sequencePointAtAwait = asyncMethodInfo.SequencePointAtAwait;

      var sourceLocation = new SourceLocation(
        asyncMethodInfo.MethodName,
        sequencePointAtAwait?.Document.Url as IManagedSymbolUrl,
        sequencePointAtAwait?.StartLine ?? 0,
        sequencePointAtAwait?.StartColumn ?? 0,
        sequencePointAtAwait?.EndLine ?? 0,
        sequencePointAtAwait?.EndColumn ?? 0);

      // The JMC token prefers the token recorded in the async info and falls back to the token of
      // the frame's own function when that is null.
      return new StackFrameProperties(
        origin: origin,
        location: sourceLocation,
        ipOffset: (uint)(sequencePointAtAwait?.Offset ?? 0),
        addressSpace: "",
        isPrefixLink: true,
        is_subprogram: false,
        isNonUserCode: false,
        isExceptionTrace: asyncStackFrame.Frame.IsExceptionTrace,
        isExternalCode: false,
        showAddressSpace: true,
        moduleName: asyncMethodInfo.FullModuleName,
        methodName: asyncMethodInfo.MethodName,
        typeName: asyncMethodInfo.TypeName,
        @namespace: asyncMethodInfo.Namespace,
        frameKind: default,
        hiddenWithWarning: false,
        jmcMetadataToken: asyncMethodInfo.MethodToken ?? asyncStackFrame.Frame.GetFunctionTokenSafe()
      );
    }
    
    /// <summary>
    /// Used when no async method info could be retrieved. It gives the frame an empty location,
    /// empty method, type and namespace names, and Normal origin, so the frame is still listed.
    /// </summary>
    private static IStackFrameProperties CreatePropertiesWithoutAsyncMethodInfo([CanBeNull] ICorDebugModule debugModule, [NotNull] Backend.CallStacks.IStackFrame<Frames.ICorFrame> asyncStackFrame)
    {
      var unknownMethodLocation = new SourceLocation(string.Empty);
      // Despite the variable's name, the value is Normal.
      var SF_NONUSER = StackFrameOrigin.Normal;

      return new StackFrameProperties(
        origin: SF_NONUSER,
        location: unknownMethodLocation,
        ipOffset: 0,
        addressSpace: "",
        isPrefixLink: true,
        is_subprogram: false,
        isNonUserCode: false,
        isExceptionTrace: asyncStackFrame.Frame.IsExceptionTrace,
        isExternalCode: false,
        showAddressSpace: true,
        moduleName: debugModule?.GetNameSafe() ?? string.Empty,
        methodName: string.Empty,
        typeName: string.Empty,
        @namespace: string.Empty,
        frameKind: default,
        hiddenWithWarning: false,
        jmcMetadataToken: asyncStackFrame.Frame.GetFunctionTokenSafe()
      );
    }
    
    /// <summary>
    /// Returns Normal unless both the await sequence point and the debugger-hidden flag are known.
    /// Only then does the external-code provider help decide the origin.
    /// </summary>
    private StackFrameOrigin GetFrameOrigin([NotNull] Backend.CallStacks.IStackFrame<Frames.ICorFrame> frame, [NotNull] AsyncMethodInfo asyncMethodInfo)
    {
      var sequencePointAtAwait = asyncMethodInfo.SequencePointAtAwait;
      var isDebuggerHidden = asyncMethodInfo.IsDebuggerHidden;
      if (sequencePointAtAwait == null || isDebuggerHidden == null)
        return StackFrameOrigin.Normal;
      
      return FrameUtil.GetFrameOrigin(frame.Frame, sequencePointAtAwait, isDebuggerHidden.Value, myExternalCodeInfoProvider);
    }
  }
}
