/*
 * Builds the display properties for Cor call-stack frames. CreateFrameProperties branches on the
 * frame type. IL frames resolve the module, metadata and symbols; they map async and
 * compiler-generated MoveNext methods back to their kickoff method and the declaring type; and
 * they take their source position from a sequence point. Native and internal frames get only a
 * fixed label, plus the instruction pointer for native frames. GetMethodGenericTypes and
 * GetEnclosingTypeForILFrame split the frame's type parameters between the method and its class,
 * and GetFrameRange separately returns the span of the running method's sequence points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Ranges;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils.CodeTextWriter;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.CallStacks
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStackFramePropertiesProvider : IStackFramePropertiesProvider<ICorFrame>
  {
    private readonly CorDebuggerSession mySession;
    private readonly CorExternalCodeInfoProvider myExternalCodeInfoProvider;
    /// <summary>
    /// State value that marks a state machine as finished; a retrieved state machine reporting it
    /// sets isAsyncStateMachineFinished.
    /// </summary>
    private const int StateMachineState_FinishedState = -2;

    public CorStackFramePropertiesProvider([NotNull] CorDebuggerSession session,
                                           [CanBeNull] CorExternalCodeInfoProvider externalCodeInfoProvider)
    {
      mySession = session;
      myExternalCodeInfoProvider = externalCodeInfoProvider;
    }

    /// <summary>
    /// Only the concrete StackFrame&lt;ICorFrame&gt; counts; any other implementation of the
    /// interface is reported as not applicable.
    /// </summary>
    public bool IsApplicable([NotNull] IStackFrame<ICorFrame> frame) => frame is StackFrame<ICorFrame>;

    public IStackFrameProperties GetFrameProperties(IStackFrame<ICorFrame> frame, FramePropertiesCalculationOptions options)
    {
      // The frame's own index is passed on so the top frame (index 0) can be told apart when its
      // sequence point is chosen.
      return CreateFrameProperties(mySession, frame, frame.Index, options.SymbolsSourceType);
    }

    public IEnumerable<IStackFrameExtension> GetFrameExtensions(IStackFrame<ICorFrame> frame)
    {
      return EmptyArray<IStackFrameExtension>.Instance;
    }

    /// <summary>
    /// Filled by injection after construction; CreateFrameProperties passes it to
    /// GetFrameExtraPresentation for every IL frame, so it must be set before IL frame properties
    /// are built.
    /// </summary>
    [Injected]
    public PrioritizedMembersManager PrioritizedMembersManager { get; protected internal set; }

    [Injected]
    public IValueServicesFacade<ICorValue> ValueServicesFacade { get; protected internal set; }

    private StackFrameProperties CreateFrameProperties(CorDebuggerSession session, IStackFrame<ICorFrame> stackFrame, int index,
                                                       SymbolsSourceType symbolsSourceType)
    {
      var frame = stackFrame.Frame;
      // These defaults describe a frame with no known source: null url, zero positions, an
      // "[Unknown]" label and External origin. Each frame-type branch overwrites only what it can
      // determine, and the result is assembled from whatever values end up set.
      var address = 0u;
      IManagedSymbolUrl url = null;
      var line = 0;
      var endLine = 0;
      var column = 0;
      var endColumn = 0;
      var language = "[Unknown]";
      var addressSpace = "";
      var module = "";
      var className = "";
      string namespaceName = "";

      bool isDebuggerHidden = false;
      bool isExternalCode = false;
      StackFrameOrigin origin = StackFrameOrigin.External;
      bool canGetThis = true;

      var hasAsyncStateMachine = false;
      var isAsyncStateMachineFinished = false;
      var isCompilerGeneratedMoveNext = false;
      
      var token = frame.GetFunctionTokenSafe();
      var type = frame.GetFrameType();
      StackFrameKind kind = StackFrameKind.CLR;
      switch (type)
      {
        case ICorDebugFrameEx.CorFrameType.ILFrame:
          kind = StackFrameKind.ILFrame;

          var corFunction = frame.GetFunction();
          var corModule = corFunction.GetModule();
          module = corModule.GetNameSafe();

          // methodToken starts as the running function's token and may be replaced by the kickoff
          // method's token below. The metadata lookup and the displayed name then refer to the
          // kickoff method rather than the generated one.
          corFunction.GetToken(out var methodToken).AssertSucceeded("corFunction.GetToken(&mdMethodDef)");

          var metadata = session.GetMetadataForModule(corModule);
          // Without metadata an IL frame keeps the "[Unknown]" label and zero positions, though
          // module and the "Managed" address space are still set.
          if (metadata != null)
          {
            IModuleSymbols moduleSymbols = session.GetModuleSymbols(corModule);
            if (moduleSymbols != null)
            {
              // A non-null KickoffMethod in the symbols ties this method to another one. The frame
              // is then treated either as an async state machine MoveNext or as another
              // compiler-generated MoveNext.
              uint? kickoffMethodToken = moduleSymbols.GetMethod(methodToken, symbolsSourceType)?.KickoffMethod;
              if (kickoffMethodToken != null)
              {
                // For an async state machine the frame is flagged and the machine's state is read;
                // a null state machine or any state other than -2 leaves it unfinished.
                if (CorDebugUtil.IsStateMachineMoveNextMethod(corFunction, session))
                {
                  hasAsyncStateMachine = true;
                  var stateMachine = stackFrame.RetrieveStateMachine<ICorFrame, ICorValue>(session.EvaluationOptions, session.Logger);
                  if (stateMachine != null && stateMachine.GetState() == StateMachineState_FinishedState)
                  {
                    isAsyncStateMachineFinished = true;
                  }
                }
                else
                {
                  // Any other method that has a kickoff method gets a "()+MoveNext" suffix on its
                  // displayed name below.
                  isCompilerGeneratedMoveNext = true;
                }

                methodToken = kickoffMethodToken.Value;
              }
            }
            
            // The lookup uses the possibly replaced token; a method absent from metadata throws
            // instead of producing half-filled frame properties.
            MethodSpecification methodRepr = metadata.GetMethodFromToken(new MetadataToken(methodToken));
            if (methodRepr == null)
              throw new InvalidOperationException($"Method with token {methodToken} is not found in module {metadata}");

            var metadataMethod = methodRepr.Method;
            // The method's generic arguments are the last entries of the frame's type parameters,
            // counted by the metadata method's own type parameters.
            var methodGenericTypes = GetMethodGenericTypes(metadataMethod, frame);

            language = FormatMethodWithGenericArguments(session, metadataMethod, methodGenericTypes);

            if (isCompilerGeneratedMoveNext)
            {
              language += "()+MoveNext";
            }
              
            
            // The enclosing type is the running function's class, parameterized with all of the
            // frame's type parameters, so for MoveNext it is the generated nested type.
            IMetadataType metadataType = GetEnclosingTypeForILFrame(corFunction, frame).GetMetadataType(session);
            // For generated MoveNext methods, the nested type running the code is replaced by its
            // declaring type. If there is no declaring type, only a warning is logged and the
            // nested type is shown.
            if (hasAsyncStateMachine || isCompilerGeneratedMoveNext)
            {
              if (metadataType is IMetadataClassType metadataClassType)
              {
                if (metadataClassType.Type.DeclaringType == null)
                {
                  session.Logger.Warn($"Async function declaringType ({metadataClassType.RenderToCSharp()}) has declaringType == null");
                }
                else
                {
                  // The nested type carries the outer type's arguments followed by the method's.
                  // Dropping the last methodGenericTypes.Count leaves the declaring type's own
                  // arguments; for example, 3 arguments with 1 method argument keep the first 2.
                  IMetadataType[] genericArgumentsForType = MetadataUtil.GetGenericArgumentsForType(metadataType);
                  metadataType = MetadataTypeFactory.CreateClassType(metadataClassType.Type.DeclaringType,
                                                                     genericArgumentsForType.Take(genericArgumentsForType.Length - methodGenericTypes.Count).ToArray());
                }
              }
            }

            className = metadataType.RenderToCSharp(true);

            if (metadataType is IMetadataClassType metadataClassType2)
            {
              namespaceName = metadataClassType2.Type.NamespaceName;
            }

            // index == 0 marks the top frame. moduleSymbols may be null here when the module has
            // no symbols.
            var sequencePoint = frame.GetSequencePoint(moduleSymbols, symbolsSourceType, index == 0, true);
            if (sequencePoint != null)
            {
              line = sequencePoint.StartLine;
              column = sequencePoint.StartColumn;
              endLine = sequencePoint.EndLine;
              endColumn = sequencePoint.EndColumn;
              url = sequencePoint.Document.Url as IManagedSymbolUrl;
              address = (uint)sequencePoint.Offset;
              // The hidden flag and origin are computed only when a sequence point exists;
              // otherwise origin stays External.
              isDebuggerHidden = MetadataUtil.HasAttributeOfTypes(metadataMethod, typeof(System.Diagnostics.DebuggerHiddenAttribute));
              origin = frame.GetFrameOrigin(sequencePoint, isDebuggerHidden, myExternalCodeInfoProvider);
            }
          }

          addressSpace = "Managed";
          // Because this follows origin, an IL frame with no sequence point or no metadata is
          // reported as external code.
          isExternalCode = origin == StackFrameOrigin.External;
          break;

        case ICorDebugFrameEx.CorFrameType.NativeFrame:
          origin = StackFrameOrigin.External;
          // The frame-type tag and the interface must agree; a mismatch throws rather than
          // reporting an address taken from the wrong object.
          address = (frame as ICorNativeFrame ?? throw new ArgumentException($"Inconsistent frame type: {type} for frame {frame.GetType().Name}"))
            .GetIP();
          language = "[Native frame]";
          addressSpace = "Native";
          break;

        case ICorDebugFrameEx.CorFrameType.InternalFrame:
          origin = StackFrameOrigin.External;
          var internalFrame = frame as ICorInternalFrame ?? throw new ArgumentException($"Inconsistent frame type: {type} for frame {frame.GetType().Name}");
          // Internal frame types not listed here keep the "[Unknown]" label.
          switch (internalFrame.GetInternalFrameType())
          {
            case CorDebugInternalFrameType.STUBFRAME_M2U:
              language = "[Managed to Native Transition]";
              break;
            case CorDebugInternalFrameType.STUBFRAME_U2M:
              language = "[Native to Managed Transition]";
              break;
            case CorDebugInternalFrameType.STUBFRAME_LIGHTWEIGHT_FUNCTION:
              language = "[Lightweight Method Call]";
              break;
            case CorDebugInternalFrameType.STUBFRAME_APPDOMAIN_TRANSITION:
              language = "[Application Domain Transition]";
              break;
            case CorDebugInternalFrameType.STUBFRAME_FUNC_EVAL:
              language = "[Function Evaluation]";
              break;
          }
          break;

        default:
          // Ignore other types of frames
          origin = StackFrameOrigin.External;
          break;
      }

      var sourceLocation = new SourceLocation(language, url, line, column, endLine, endColumn);
      var properties = new StackFrameProperties(origin, sourceLocation, address, addressSpace, hasAsyncStateMachine,
                                                isAsyncStateMachineFinished, isCompilerGeneratedMoveNext,
                                                frame.IsExceptionTrace, isDebuggerHidden, isExternalCode, module, language,
                                                className, namespaceName, kind, canGetThis, token);
      // Extra presentation is attached only to IL frames, using the two injected services.
      if (kind == StackFrameKind.ILFrame)
      {
        var presentation = stackFrame.GetFrameExtraPresentation(PrioritizedMembersManager, ValueServicesFacade);
        properties.ExtraPresentation = presentation;
      }

      return properties;
    }

    private static string FormatMethodWithGenericArguments([NotNull] CorDebuggerSession session,
                                                           [NotNull] IMetadataMethod method,
                                                           [NotNull] IList<ICorDebugType> genericArguments)
    {
      // A method with no generic arguments shows its bare name. Otherwise each argument is
      // rendered with RenderToCSharp(false) and joined, e.g. two arguments give Name<A, B>.
      if (genericArguments.IsEmpty())
      {
        return method.Name;
      }

      return method.Name + "<" + string.Join(", ", genericArguments.Select(type => type.GetMetadataType(session).RenderToCSharp(false))) + ">";
    }

    public PositionSpan? GetFrameRange(IStackFrame<ICorFrame> frame, FramePropertiesCalculationOptions options)
    {
      // Frames without a function, such as native or internal ones, have no range.
      var function = frame.Frame.GetFunctionSafe();
      if (function == null)
      {
        return null;
      }

      var module = function.GetModule();
      var methodToken = ICorDebugFrameEx.GetToken(function);

      // The range uses the running function's own token, not a kickoff token. It is null when the
      // module has no symbols or the method is not in them.
      var managedMethod = mySession.GetModuleSymbols(module)?.GetMethod(methodToken, options.SymbolsSourceType);
      if (managedMethod != null)
      {
        return managedMethod.SequencePoints.GetMethodRange();
      }

      return null;
    }

    /// <summary>
    /// Returns the function's class parameterized with every type parameter of the frame, both
    /// class and method ones. Throws if the frame is not an ICorIlFrame2.
    /// </summary>
    public ICorDebugType GetEnclosingTypeForILFrame([NotNull] ICorDebugFunction function, [NotNull] ICorFrame frame)
    {
      function.GetClass(out var cls).AssertSucceeded("framefunction.GetClass(out cls)");

      if (!(frame is ICorIlFrame2 corIlFrame2))
      {
        throw new InvalidOperationException("Should have been an IL Frame at this point.");
      }

      var typeParameters = corIlFrame2.EnumerateTypeParameters();
      return cls.GetParameterizedType(CorElementType.CLASS, typeParameters.ToArray());
    }

    [NotNull, ItemNotNull]
    public IList<ICorDebugType> GetMethodGenericTypes([NotNull] IMetadataMethod method, [NotNull] ICorFrame frame)
    {
      if (!(frame is ICorIlFrame2 eframe))
      {
        return EmptyList<ICorDebugType>.InstanceList;
      }

      var typeParameters = eframe.EnumerateTypeParameters();
      var result = new List<ICorDebugType>();

      int classTypeParameterCount = method.TypeParameters.Length;
      for (int i = typeParameters.Count - classTypeParameterCount; i >= 0 && i < typeParameters.Count; i++)
      {
        result.Add(typeParameters[i]);
      }

      return result;
    }
  }
}
