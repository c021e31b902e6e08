using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>
  /// An expression compiled in the context of a type of the debuggee, with no method.
  /// </summary>
  public class TypeInfoForCompilation : InfoForCompilationBase
  {
    public TypeInfoForCompilation(IModuleInfo module) : base(module)
    {
    }
  }
}
