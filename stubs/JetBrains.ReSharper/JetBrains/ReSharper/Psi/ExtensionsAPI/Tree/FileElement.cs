// Stands in for the IDE's syntax tree of a file; its offsets are its document's (no generated code, so no translation).
using System.Linq;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;

public class FileElement : CompositeElement, IFile
{
  public FileElement(PsiLanguageType language, IPsiModule? psiModule) : base(language) => PsiModule = psiModule;

  public IPsiSourceFile? SourceFile { get; set; }

  public IPsiModule? PsiModule { get; }

  public TreeTextRange Translate(DocumentRange documentRange) =>
    new(new TreeOffset(documentRange.StartOffset), new TreeOffset(documentRange.EndOffset));

  public ITokenNode? FindTokenAt(TreeOffset offset)
  {
    var start = 0;
    for (var token = this.FindFirstTokenIn(); token != null; token = token.GetNextToken())
    {
      start += token.GetTextLength();
      if (offset.Offset < start)
        return offset.Offset >= 0 ? token : null;
    }
    return null;
  }
}
