/*
 * Before a step into, the listener de-optimizes the methods that the current statement is about to
 * call, so that stepping can land in them. It first checks that de-optimization is enabled for the
 * thread's app domain. It then scans the IL of the current sequence point from the current offset
 * for up to two call, callvirt or newobj instructions. For each one it resolves the target through
 * module metadata. For a virtual callvirt it prefers the implementation that DFA results recorded
 * at run time, and otherwise it falls back to the statically referenced method. The other stepping
 * hooks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Diagnostics.Types;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Collections;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.CorFunctionDeOptimizer;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public partial class DeOptimizeCallingMethodStepListener : IStepListener<ICorThread, CorStepContext>
  {
    private CorDebuggerSession corDebuggerSession;
    private ICorFunctionDeOptimizer corFunctionDeOptimizer;
    private ILogger logger;
    /// <summary>
    /// Caches the IL instructions of one sequence point, so that repeated steps in the same frame
    /// and sequence point do not re-enumerate the function's IL.
    /// </summary>
    private readonly CachedValue<IEnumerable<global::JetBrains.Metadata.IL.Instruction>, CorStepContext> myCachedSPInstructions;
    private bool? myIsApplicable;

    public DeOptimizeCallingMethodStepListener(CorDebuggerSession corDebuggerSession, ICorFunctionDeOptimizer corFunctionDeOptimizer, ILogger logger)
    {
      this.corDebuggerSession = corDebuggerSession;
      this.corFunctionDeOptimizer = corFunctionDeOptimizer;
      this.logger = logger;
      // The cache key compares frame and sequence point by equality, and the hash is the sum of
      // both hashes, with null counting as 0. The factory dereferences CurrentSequencePoint, so
      // callers must rule out a null sequence point before calling Get.
      myCachedSPInstructions = new CachedValue<global::System.Collections.Generic.IEnumerable<global::JetBrains.Metadata.IL.Instruction>, CorStepContext>(
        stepContext => stepContext.Function.EnumerateILInstructions(stepContext.CurrentSequencePoint.NotNull().startOffset, stepContext.CurrentSequencePoint.NotNull().endOffset).ToArray(),
        EqualityComparer.Create((CorStepContext a, CorStepContext b) => a.Frame?.Equals(b.Frame) == true && a.CurrentSequencePoint?.Equals(b.CurrentSequencePoint) == true,
          (CorStepContext a) => (a.Frame?.GetHashCode() ?? 0) + (a.CurrentSequencePoint?.GetHashCode() ?? 0)));
    }

    public void BeforeStepInto(CorStepContext stepContext)
    {
      if (!IsApplicable(stepContext))
        return;
      // De-optimization is switched on per app domain, so the session's id for the thread's domain
      // is looked up first; the domain must already be registered.
      var cppAppDomain = stepContext.Thread.CorDebugThread.GetAppDomain();
      var domain = corDebuggerSession.AppDomainsManager.TryGetAppDomainInfo(cppAppDomain).NotNull("We must have already loaded this domain").Id;
      if (!corFunctionDeOptimizer.IsDeOptimizationIsEnabled(domain))
        return;
      // This check must come before the cache lookup below, whose factory requires a non-null
      // sequence point.
      if (stepContext.CurrentSequencePoint == null)
      {
        logger.Warn("Can't do deoptimization because sequence point we stay in is null. Exiting");
        return;
      }


      // Metadata and the decode context are built lazily, so nothing is loaded when the sequence
      // point contains no call at or after the current offset.
      Lazy<IMetadataAssemblyInternals> assemblyInternalsLazy = new Lazy<IMetadataAssemblyInternals>(
        () =>
        {
          var moduleInfo = corDebuggerSession.AppDomainsManager.GetOrCreateModuleInfo(stepContext.Module.NotNull("Step context module is expected to be not null"));
          var metadataModuleInternals = moduleInfo.Metadata?.MetadataAssembly?.Internals;
          return metadataModuleInternals;
        });
      var decodeContext = new Lazy<TypeDecodeContext>(
        () =>
        {
          return CorSmartStepIntoProvider.GetDecodeContext(assemblyInternalsLazy.Value, new MetadataToken(stepContext.MethodToken), logger);
        }
      );

      var instructions = myCachedSPInstructions.Get(stepContext);
      // Caps the work at two resolved calls. For example, with calls to A, B and C ahead, A and B
      // are handled and the loop stops before C. Instructions whose method cannot be resolved do
      // not use up the count.
      var toMethodCalls = 2;
      foreach (var instruction in instructions)
      {
        // Instructions before the current IL offset have already run in this statement, so their
        // calls cannot be stepped into.
        if (instruction.Offset < stepContext.CurrentIlOffset)
          continue;
        if (instruction.Code.Value != OpcodeValue.Call && instruction.Code.Value != OpcodeValue.Callvirt && instruction.Code.Value != OpcodeValue.Newobj)
          continue;
        var token = (MetadataToken)instruction.Operand;
        var methodSpecification = assemblyInternalsLazy.Value
          .NotNull($"{nameof(IMetadataAssemblyInternals)} is expected to be not null")
          .GetMethodFromToken(token, decodeContext.Value);
        if (methodSpecification == null)
          continue;
        // The DFA path is tried first; when it de-optimized a runtime target, the static target is
        // left alone. Abstract methods have no body to de-optimize, so they are skipped.
        if (!DeOptimizeAccordingToDFAIfNeeded(stepContext.Frame, instruction, methodSpecification.Method, cppAppDomain) &&
            !methodSpecification.Method.NotNull("IMetadataMethod is expected to be not null").IsAbstract)
        {
          var corFunction = GetCorFunction(methodSpecification.Method.Assembly, methodSpecification.Method.Token, cppAppDomain, out var corModuleInfo);
          corFunctionDeOptimizer.DeOptimizeIfNeededSafe(corFunction, corModuleInfo);
        }

        if (--toMethodCalls == 0)
          break;
      }
    }

    /// <summary>
    /// Only step into needs target methods de-optimized ahead of time, so these hooks are empty.
    /// </summary>
    public void BeforeStepOver(CorStepContext stepContext)
    {
    }

    public void BeforeStepOut(CorStepContext stepContext)
    {
    }

    public void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
    {
    }

    public void OnDebuggerBreak()
    {
    }

    /// <summary>
    /// Returns true only when a virtual callvirt target matches a first-level call in the DFA
    /// results and the runtime-resolved implementation was de-optimized. Non-virtual calls, missing
    /// DFA results and no match all return false. The results are looked up by the source location
    /// of the active thread's top frame.
    /// </summary>
    private bool DeOptimizeAccordingToDFAIfNeeded(ICorFrame stepContextFrame, Instruction methodCallInstruction, IMetadataMethod method,
      ICorDebugAppDomain appDomain)
    {
#pragma warning disable CS0612
      if (methodCallInstruction.Code.Value != OpcodeValue.Callvirt)
        return false;
#pragma warning restore CS0612
      if (!method.IsVirtual)
        return false;
      logger.WhenTrace()?.Log("The method we're going to step into is virtual. Checking which methods to execute");
      var frame = corDebuggerSession.ActiveThread.CallStack.TopFrame.NotNull("We can't step on not existed frame");
      var res = corDebuggerSession.IDFAManager.GetDFATrackerResults(frame.Properties.SourceLocation);
      if (res == null)
        return false;
      foreach (var (instruction, iMetadataMethod) in res.FirstLevelCalledMethods)
      {
        // Each DFA entry pairs the call instruction with the method actually invoked at run time;
        // the instruction's operand gives the statically referenced method, which is compared with
        // the one being stepped into.
        var calledMethod = instruction.TryGetMethodSpecificationOperand().NotNull("It's expected to have MethodToken in this instruction").Method;

#pragma warning disable CS0612
        if (instruction.Code.Value != OpcodeValue.Callvirt)
          continue;
#pragma warning restore CS0612
        if (calledMethod.NotNull("Method is expected to be not null").Equals(method))
        {
          logger.WhenTrace()?.Log($"According to DFA {iMetadataMethod} was called in runtime");
          var function = GetCorFunction(iMetadataMethod.Assembly, iMetadataMethod.Token, appDomain, out var moduleInfo);
          return corFunctionDeOptimizer.DeOptimizeIfNeededSafe(function, moduleInfo);
        }
      }

      return false;
    }

    /// <summary>
    /// Finds the loaded module whose metadata assembly is the same object as the given assembly,
    /// then resolves the function token in it. It throws InvalidOperationException when no module
    /// in the app domain matches.
    /// </summary>
    private ICorDebugFunction GetCorFunction(IMetadataAssembly assembly, MetadataToken functionToken, ICorDebugAppDomain appDomain,
      out CorModuleInfo corModuleInfo)
    {
      corModuleInfo = corDebuggerSession.AppDomainsManager.TryGetAppDomainInfo(appDomain).NotNull("Expected to have app domain here").GetAllModules()
        .FirstOrDefault(x => ReferenceEquals(x.Metadata?.MetadataAssembly, assembly)) ??
        throw new InvalidOperationException("We didn't manage to find the module for the function");
      var function = corModuleInfo.Module.GetFunctionFromToken(functionToken.Value);
      return function;
    }
  }
}
