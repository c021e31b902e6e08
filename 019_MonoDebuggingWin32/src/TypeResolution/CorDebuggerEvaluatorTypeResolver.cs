/*
 * Plugs the ICorDebug-based session's type resolver into the shared evaluator resolver, handing
 * its metadata tools, runtime tools, external resolver and logger to the base constructor in the
 * base's order.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.TypeResolution;
using Mono.Debugging.MetadataLite.Evaluation;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.Metadata;

namespace Mono.Debugging.Win32.TypeResolution {
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDebuggerEvaluatorTypeResolver : EvaluatorTypeResolver {
    public CorDebuggerEvaluatorTypeResolver(
      [NotNull] ILogger logger,
      [NotNull] CorMetadataTools tools,
      [NotNull] IExternalTypeResolver typeResolver,
      [NotNull] CorRuntimeMetadataTools runtimeTools
    ) : base(tools, runtimeTools, typeResolver, logger) { }

    /// <summary>
    /// Answers false for every frame, so this check never asks for the external resolver.
    /// </summary>
    protected override bool NeedUseExternalResolver(IStackFrame stackFrame) {
      return false;
    }
  }
}
