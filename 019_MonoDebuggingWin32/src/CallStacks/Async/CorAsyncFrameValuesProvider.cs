/*
 * Async frame values provider registered for the CorDebug debugger type, taking the session and
 * passing the logger to the generic base class.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Win32.Frames;
using Debugger.Common;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace Mono.Debugging.Win32.CallStacks.Async;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorAsyncFrameValuesProvider(CorDebuggerSession session, ILogger logger) : AsyncFrameValuesProvider<ICorFrame, ICorValue>(logger)
{
  private readonly CorDebuggerSession mySession = session;
}
