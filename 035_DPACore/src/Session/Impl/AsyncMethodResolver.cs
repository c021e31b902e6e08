/*
 * Holds back incoming suspicions until the inspector reports it is ready, and meanwhile links each
 * state machine MoveNext method seen in their stack traces to the method that declares it.
 * OnIncomingSuspicion walks every frame and records, per module, two kinds of names: names derived
 * from state machine types, and the full names of methods whose frames carry IL offset -2. It also
 * keeps references to those -2 frames. Once the inspector's processing state is ready,
 * OnSuspicionsFinished matches these names against each module's methods, stores declaration links
 * in the session methods and rewrites the recorded frames in place. Only then are the queued
 * suspicions fired and this resolver's own state set to Ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.DataStructures;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Metadata;
using JetBrains.Util.Extension;

namespace DPA.Core.Session.Impl
{
  public class AsyncMethodResolver : IAsyncMethodOwnerResolver
  {
    [NotNull] private readonly IProcessingStatisticsCollector myProcessingStatisticsCollector;
    private readonly ISessionMethods mySessionMethods;
    [NotNull] private readonly ISessionModules mySessionModules;
    /// <summary>
    /// Suspicions wait here instead of being forwarded on arrival, so
    /// TryUpdateDeclarationStackFrame can still rewrite their frames before OnSuspicion subscribers
    /// see them.
    /// </summary>
    private readonly Queue<Suspicion> mySuspicions = new Queue<Suspicion>();
    /// <summary>
    /// Keyed by managed method index. A key being present is what makes OnFrame send later -2
    /// frames of that method to the additional lists instead of recording the method's name again.
    /// </summary>
    private Dictionary<int, AsyncFrameReference> myUnresolvedAsyncFrames = new Dictionary<int, AsyncFrameReference>();
    private readonly Dictionary<int, List<AsyncFrameReference>> myAdditionalUnresolvedAsyncFrames =
      new Dictionary<int, List<AsyncFrameReference>>();
    /// <summary>
    /// Keyed by metadata module index, so ProcessModule scans each module's methods in one pass for
    /// all names collected from that module.
    /// </summary>
    private readonly Dictionary<int, ModuleUnresolvedData> myUnresolvedAsyncMethods = 
      new Dictionary<int, ModuleUnresolvedData>();
    
    /// <summary>
    /// Indexed by managed method index; an entry becomes true once OnFrame has looked at a frame of
    /// that method. The list grows on demand and new entries read as false.
    /// </summary>
    private readonly ChunkList<bool> myAsyncMethodResolverMarkers = new ChunkList<bool>(false);

    /// <summary>
    /// Although this is a value type, it holds list references, so a copy returned by
    /// GetModuleUnresolvedData still adds to the lists stored in the dictionary.
    /// </summary>
    private record struct ModuleUnresolvedData(
      List<string> UnresolvedMethodImplementations,
      List<string> UnresolvedDeclarations);

    private record struct AsyncFrameReference(RuntimeStackTrace RuntimeStackTrace, int FrameIndex);

    private static readonly ILogger ourLogger = Logger.GetLogger<AsyncMethodResolver>();

    /// <summary>
    /// Matches nested type names of the form Outer+&lt;Name&gt;d__N, with group 1 the outer type
    /// and group 2 the inner name; for example A.B+&lt;Load&gt;d__3 yields A.B and Load.
    /// </summary>
    private static readonly Regex ourAsyncStateMachineNameRegex = new Regex(
      @"^(.*)\+<([^<]+)>d__[0-9]+$", RegexOptions.Compiled);

    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();

    public AsyncMethodResolver(
      Lifetime lifetime,
      [NotNull] IInspector inspector,
      [NotNull] IProcessingStatisticsCollector processingStatisticsCollector,
      [NotNull] ISessionMethods sessionMethods,
      [NotNull] ISessionModules sessionModules)
    {
      myProcessingStatisticsCollector = processingStatisticsCollector ?? throw new ArgumentNullException(nameof(processingStatisticsCollector));
      this.mySessionMethods = sessionMethods ?? throw new ArgumentNullException(nameof(sessionMethods));
      this.mySessionModules = sessionModules ?? throw new ArgumentNullException(nameof(sessionModules));
      inspector.OnSuspicion.Advise(lifetime, OnIncomingSuspicion);
      inspector.ProcessingState.WhenReady(lifetime, OnSuspicionsFinished);
    }

    /// <summary>
    /// Succeeds only for a method named MoveNext whose declaring type matches the pattern, and
    /// joins the two groups with a dot. For example, MoveNext in A.B+&lt;Load&gt;d__3 gives
    /// A.B.Load, which ProcessModule compares with the Fqn of declaring methods.
    /// </summary>
    private bool TryGetAsyncMethodName(MethodNameParts methodNameParts, out string name)
    {
      name = null;

      if (methodNameParts.Name != "MoveNext")
      {
        return false;
      }

      var typeNameMatches = ourAsyncStateMachineNameRegex.Matches(methodNameParts.NamespaceAndType);
      if (typeNameMatches.Count == 0)
      {
        return false;
      }

      name = $"{typeNameMatches[0].Groups[1].Value}.{typeNameMatches[0].Groups[2].Value}";
      return true;
    }

    private readonly ViewableProperty<ProcessingState> myProcessingState =
      new ViewableProperty<ProcessingState>(DPA.Core.Processing.ProcessingState.Processing);

    /// <summary>
    /// A method index is fully handled only the first time it is seen, or the first time it is seen
    /// with IL offset -2. Later -2 frames of a method that already has a primary unresolved frame
    /// go to the additional lists; other repeats are dropped.
    /// </summary>
    private void OnFrame(AsyncFrameReference frameReference)
    {
      var stackFrame = frameReference.RuntimeStackTrace.StackFrames[frameReference.FrameIndex];
      var methodIndex = stackFrame.ManagedMethodIndex;

      // The marker list is extended so that methodIndex is a valid position.
      if (myAsyncMethodResolverMarkers.Count <= methodIndex)
      {
        myAsyncMethodResolverMarkers.Extend(methodIndex + 1);
      }
      
      var alreadyMarked = myAsyncMethodResolverMarkers[methodIndex];
      if (alreadyMarked && (stackFrame.IlOffset != -2 || myUnresolvedAsyncFrames.ContainsKey(methodIndex)))
      {
        if (stackFrame.IlOffset == -2)
        {
          if (!myAdditionalUnresolvedAsyncFrames.TryGetValue(methodIndex, out var frames))
          {
            myAdditionalUnresolvedAsyncFrames.Add(methodIndex, frames = new List<AsyncFrameReference>());
          }

          frames.Add(frameReference);
        }

        return;
      }

      myAsyncMethodResolverMarkers[methodIndex] = true;
      var method = mySessionMethods.GetMetadataMethod(methodIndex);
      // The !alreadyMarked check stops a state machine name from being added twice when a method
      // first seen in a resolved frame later shows up with offset -2.
      if (!alreadyMarked && TryGetAsyncMethodName(method.MethodNameParts, out var name))
      {
        GetModuleUnresolvedData(method).UnresolvedMethodImplementations.Add(name);
      }

      if (stackFrame.IlOffset == -2)
      {
        // The first unresolved frame reference is kept per method index; later unresolved frames
        // for the same method are kept in the additional frame lists.
        myUnresolvedAsyncFrames[methodIndex] = frameReference;
        // This is the name under which ProcessModule looks for declaring methods; equal names from
        // different method indices merge there into one entry.
        GetModuleUnresolvedData(method).UnresolvedDeclarations.Add(method.MethodNameParts.Fqn);
      }
    }

    /// <summary>
    /// Creates the entry for the method's module on first use; the returned copy shares the stored
    /// lists.
    /// </summary>
    private ModuleUnresolvedData GetModuleUnresolvedData(MetadataMethod method)
    {
      if (!myUnresolvedAsyncMethods.TryGetValue(method.MetadataModuleIndex, out var data))
      {
        myUnresolvedAsyncMethods.Add(method.MetadataModuleIndex, data = new ModuleUnresolvedData(
          new List<string>(), new List<string>()));
      }

      return data;
    }

    /// <summary>
    /// Frames are recorded before queuing, so every name is collected by the time
    /// OnSuspicionsFinished runs.
    /// </summary>
    private void OnIncomingSuspicion(Suspicion suspicion)
    {
      for (var stackFrameIndex = 0; stackFrameIndex < suspicion.RuntimeStackTrace.StackFrames.Length; stackFrameIndex++)
      {
        OnFrame(new AsyncFrameReference(suspicion.RuntimeStackTrace, stackFrameIndex));
      }

      mySuspicions.Enqueue(suspicion);
    }

    private record struct MetadataMethodWithIndex(
      int ManagedMethodIndex, MetadataMethod Method);

    private record struct AsyncMethodData(
      List<MetadataMethodWithIndex> Implementations,
      List<MetadataMethodWithIndex> Declarations);

    /// <summary>
    /// Methods whose Fqn equals a collected name become declarations, and MoveNext methods whose
    /// derived name equals it become implementations. A name with exactly one of each is linked
    /// directly. When there are several on a side, they are paired by reading each declaration's
    /// state machine attribute from the module file.
    /// </summary>
    private void ProcessModule(int managedModuleIndex, ModuleUnresolvedData moduleUnresolvedData)
    {
      var metadataModule = mySessionModules.GetMetadataModule(managedModuleIndex);
      var matchedMethodsByName = new Dictionary<string, AsyncMethodData>(
        Math.Max(moduleUnresolvedData.UnresolvedMethodImplementations.Count, moduleUnresolvedData.UnresolvedDeclarations.Count));

      // Adds an empty entry only once per name, so a name that appears in both lists, or repeats,
      // shares a single entry.
      void CreateAsyncMethodData(string methodFullName)
      {
        if (!matchedMethodsByName.TryGetValue(methodFullName, out var resolvedMethod))
        {
          matchedMethodsByName.Add(methodFullName, resolvedMethod = new AsyncMethodData(
            new List<MetadataMethodWithIndex>(), 
            new List<MetadataMethodWithIndex>()));
        }
      }

      foreach (var methodImplementationName in moduleUnresolvedData.UnresolvedMethodImplementations)
      {
        CreateAsyncMethodData(methodImplementationName);
      }

      foreach (var methodDeclarationName in moduleUnresolvedData.UnresolvedDeclarations)
      {
        CreateAsyncMethodData(methodDeclarationName);
      }

      foreach (var methodIndex in metadataModule.Methods.Select((pair) => pair.Value))
      {
        var method = mySessionMethods.GetMetadataMethod(methodIndex);

        if (matchedMethodsByName.TryGetValue(
              method.MethodNameParts.Fqn, out var metadataMethod))
        {
          metadataMethod.Declarations.Add(new MetadataMethodWithIndex(methodIndex, method));
        }

        if (TryGetAsyncMethodName(method.MethodNameParts, out var name) &&
            matchedMethodsByName.TryGetValue(name, out metadataMethod))
        {
          metadataMethod.Implementations.Add(new MetadataMethodWithIndex(methodIndex, method));
        }
      }

      var mismatchedDeclarations = new List<AsyncMethodData>();
      
      // Entries with no declarations or no implementations only produce warnings; when both lists
      // are empty, nothing is logged.
      foreach (var metadataMethodsWithName in matchedMethodsByName.Values)
      {
        if (metadataMethodsWithName.Declarations.Count == 0)
        {
          foreach (var implementation in metadataMethodsWithName.Implementations)
          {
#pragma warning disable JetPlatformAssert
            ourLogger.Warn($"Method declaration not found for: {metadataModule.Path} {implementation.Method.MethodNameParts.Fqn}");
#pragma warning restore JetPlatformAssert
          }
        }
        else if (metadataMethodsWithName.Implementations.Count == 0)
        {
          foreach (var declaration in metadataMethodsWithName.Declarations)
          {
#pragma warning disable JetPlatformAssert
            ourLogger.Warn($"Method implementation not found for: {metadataModule.Path} {declaration.Method.MethodNameParts.Fqn}");
#pragma warning restore JetPlatformAssert
          }
        }
        else if (metadataMethodsWithName.Declarations.Count == 1 && metadataMethodsWithName.Implementations.Count == 1)
        {
          var declaration = metadataMethodsWithName.Declarations[0];
          var implementation = metadataMethodsWithName.Implementations[0];
          
          // Links the MoveNext method to its declaring method, then replaces any recorded
          // unresolved frames of the declaration.
          mySessionMethods.SetAsyncMethodDeclaration(implementation.ManagedMethodIndex, declaration.ManagedMethodIndex);
          TryUpdateDeclarationStackFrame(declaration.ManagedMethodIndex, implementation.ManagedMethodIndex);
        }
        else
        {
          // For example, two declarations and two implementations sharing one name land here.
          mismatchedDeclarations.Add(metadataMethodsWithName);
        }
      }

      if (mismatchedDeclarations.Count > 0)
      {
        // The module file is opened only when some name is ambiguous, and it is disposed at the
        // end of this block.
        using var moduleMetadata = new ModuleMetadata(metadataModule.Path);
        foreach (var mismatchedDeclarationsWithName in mismatchedDeclarations)
        {
          for (var declarationIndex = 0; 
               declarationIndex < mismatchedDeclarationsWithName.Declarations.Count;
               declarationIndex++)
          {
            var declaration = mismatchedDeclarationsWithName.Declarations[declarationIndex];
            var stateMachineName = moduleMetadata.GetStateMachineAttribute(declaration.Method.MetadataToken);

            for (var implementationIndex = 0; 
                 implementationIndex < mismatchedDeclarationsWithName.Implementations.Count; 
                 implementationIndex++)
            {
              var implementation = mismatchedDeclarationsWithName.Implementations[implementationIndex];
              // A pair matches only when the declaration's state machine attribute names exactly
              // the implementation's declaring type.
              if (implementation.Method.MethodNameParts.NamespaceAndType != stateMachineName)
              {
                continue;
              }

              mySessionMethods.SetAsyncMethodDeclaration(implementation.ManagedMethodIndex, declaration.ManagedMethodIndex);
              TryUpdateDeclarationStackFrame(declaration.ManagedMethodIndex, implementation.ManagedMethodIndex);
              // Removing the matched pair and stepping declarationIndex back keeps the loop on the
              // element that slid into the removed slot; break stops after the first match for
              // this declaration.
              mismatchedDeclarationsWithName.Implementations.RemoveAt(implementationIndex);
              mismatchedDeclarationsWithName.Declarations.RemoveAt(declarationIndex);
              --declarationIndex;
              break;
            }
          }
          
          // Anything left unpaired is reported with the same wording as the unambiguous cases.
          foreach (var leftImplementation in mismatchedDeclarationsWithName.Implementations)
          {
#pragma warning disable JetPlatformAssert
            ourLogger.Warn($"Method declaration not found for: {metadataModule.Path} {leftImplementation.Method.MethodNameParts.Fqn}");
#pragma warning restore JetPlatformAssert
          }

          foreach (var leftDeclaration in mismatchedDeclarationsWithName.Declarations)
          {
#pragma warning disable JetPlatformAssert
            ourLogger.Warn($"Method implementation not found for: {metadataModule.Path} {leftDeclaration.Method.MethodNameParts.Fqn}");
#pragma warning restore JetPlatformAssert
          }
        }
      }
    }

    /// <summary>
    /// Acts only if OnFrame recorded an unresolved frame for the declaring method. If the
    /// implementation has sequence points, the new frame points at the document of the first point,
    /// with no positions and offset -1; otherwise it keeps offset -2 and has no sequence point.
    /// </summary>
    private void TryUpdateDeclarationStackFrame(int declaration, int implementation)
    {
      if (myUnresolvedAsyncFrames.TryGetValue(declaration, out var frameReference))
      {
        var isResolved = mySessionMethods.TryGetSequencePoints(implementation, out var points) &&
                         points.Any();
        var newStackFrame = !isResolved
          ? new RuntimeStackFrame(declaration, null, -2)
          : new RuntimeStackFrame(declaration,
            new JoinedSequencePoint(
              points[0].DocumentIndex,
              EmptyArray<DocumentPosition>.Instance),
            -1);

        // The same frame instance is written into the primary frame and every additional frame of
        // the declaration, replacing entries inside the queued suspicions' stack traces.
        frameReference.RuntimeStackTrace.StackFrames[frameReference.FrameIndex] = newStackFrame;
        if (myAdditionalUnresolvedAsyncFrames.TryGetValue(declaration, out var additionalFrames))
        {
          foreach (var additionalFrame in additionalFrames)
          {
            additionalFrame.RuntimeStackTrace.StackFrames[additionalFrame.FrameIndex] = newStackFrame;
          }
        }
      }
    }

    private void OnSuspicionsFinished()
    {
      // The time spent matching is counted in the collector's async resolver scope, which ends
      // before any suspicion is fired.
      using (myProcessingStatisticsCollector.AsyncResolver())
      {
        foreach (var (moduleIndex, moduleData) in myUnresolvedAsyncMethods)
        {
          ProcessModule(moduleIndex, moduleData);
        }
      }

      // Suspicions go out only after every module is processed, so subscribers see the rewritten
      // frames; Ready is set last.
      RaiseSuspicions();
      
      myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    private void RaiseSuspicions()
    {
      // Dequeuing while firing empties the queue, so each queued suspicion is fired once.
      while (mySuspicions.Count > 0)
        OnSuspicion.Fire(mySuspicions.Dequeue());
    }

    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;
  }
}
