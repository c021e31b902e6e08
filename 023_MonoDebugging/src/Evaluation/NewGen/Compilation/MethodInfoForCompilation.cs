using JetBrains.Metadata.Access;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>
  /// An expression compiled in the context of a method of the debuggee.
  /// </summary>
  public class MethodInfoForCompilation : InfoForCompilationBase
  {
    public MethodInfoForCompilation(IModuleInfo module, MetadataToken methodToken) : base(module) => MethodToken = methodToken;

    public MetadataToken MethodToken { get; }
  }
}
