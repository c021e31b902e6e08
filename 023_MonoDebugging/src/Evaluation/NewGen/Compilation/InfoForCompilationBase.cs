using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>
  /// What an expression is compiled against: the method or type it is evaluated in.
  /// </summary>
  public abstract class InfoForCompilationBase
  {
    protected InfoForCompilationBase(IModuleInfo module) => Module = module;

    /// <summary>The debuggee module of that method or type.</summary>
    public IModuleInfo Module { get; }
  }
}
