// Stands in for the IDE's syntax tree element of a Razor file.
using JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Razor.Tree;

namespace JetBrains.ReSharper.Psi.Razor.Impl.Tree;

public sealed class RazorFileElement : FileElement, IRazorFile
{
  public RazorFileElement(IPsiModule? psiModule) : base(RazorLanguage.Instance, psiModule)
  {
  }
}
