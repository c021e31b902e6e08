/*
 * Base class for data breakpoints that watch a memory range: it holds the address, size, last
 * content, offset and the current value presentation. EvaluateAndUpdatePresentation re-evaluates
 * the watched value in the top stack frame. It finds the parent object among the user objects by
 * ParentLabel, binds that reference to the frame, and asks the subclass's GetValuePresentation for
 * a fresh presentation, which replaces the stored one. If any step yields nothing, it logs a
 * warning and returns null, leaving the old presentation as it was.
 */
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.ObjectId;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Win32.Evaluation;
using Mono.Debugging.Win32.Values;

namespace Mono.Debugging.Win32.Breakpoints.DataBreakpoints;

public abstract class CorDataBreakpoint : Client.DataBreakpoint
{
  protected static readonly ILogger Logger = JetBrains.Util.Logging.Logger.GetLogger<CorDataBreakpoint>();

  /// <summary>
  /// Settable after construction, while MemorySize and Offset are fixed by the constructor.
  /// </summary>
  public ulong Address { get; set; }

  public uint MemorySize { get; }

  [NotNull]
  public byte[] MemoryContent { get; set; }

  public ulong Offset { get; }

  [NotNull] public IValuePresentation ObjectPresentation { get; set; }

  protected CorDataBreakpoint(int index, ulong address, uint memorySize, byte[] memoryContent, ulong offset, [NotNull] string parentLabel, [NotNull] string objectName, [NotNull] IValuePresentation objectPresentation, [NotNull] Mono.Debugging.MetadataLite.API.IMetadataTypeLite parentType)
    : base(index, objectName, parentLabel, parentType)
  {
    Address = address;
    MemorySize = memorySize;
    MemoryContent = memoryContent;
    Offset = offset;
    ObjectPresentation = objectPresentation;
  }

  [CanBeNull]
  public IValuePresentation EvaluateAndUpdatePresentation(ICallStack callStack,
    IUserObjects<ICorValue> userObjects,
    IEvaluationOptions evaluationOptions,
    IValueServicesFacade<ICorValue> valueServices)
  {
    var frame = callStack.TopFrame;
    if (frame == null)
    {
      Logger.Warn("Top frame is null, can't evaluate required expression");
      return null;
    }

    // A label that resolves to something other than a user variable reference also counts as not
    // found.
    var parent = userObjects.GetObject(ParentLabel, evaluationOptions) as IUserVariableReference<ICorValue>;
    if (parent == null)
    {
      Logger.Warn($"Can't get parent object by its label: {ParentLabel}");
      return null;
    }

    // Binds the parent reference to the top frame before the subclass reads the watched value from
    // it.
    var evaluationContext = parent.ToFrameBound(frame);
    var presentation = GetValuePresentation(evaluationContext, evaluationOptions, valueServices);
    if (presentation == null)
    {
      Logger.Warn("Failed to evaluate new presentation for data breakpoint");
      return null;
    }

    // Stored only on success, so on a failure the previous presentation stays available.
    ObjectPresentation = presentation;
    return presentation;
  }

  /// <summary>
  /// Subclasses return null when they cannot evaluate; the caller logs this and keeps the old
  /// presentation.
  /// </summary>
  [CanBeNull]
  protected abstract IValuePresentation GetValuePresentation([NotNull] IValueReference<ICorValue> parentReference,
    IPresentationOptions presentationOptions,
    [NotNull] IValueServicesFacade<ICorValue> valueServices);

  /// <summary>
  /// Lets each subclass say whether a given value is the one it watches.
  /// </summary>
  public abstract bool IsFor(IValue<ICorValue> value);
}
