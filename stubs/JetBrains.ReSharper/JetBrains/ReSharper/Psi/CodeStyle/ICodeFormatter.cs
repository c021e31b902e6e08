// Stands in for the IDE's code formatter of a language.
using JetBrains.ReSharper.Psi.Impl.CodeStyle;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.CodeStyle;

public interface ICodeFormatter
{
  /// <summary>
  /// Formats the tree between the two nodes in place.
  /// </summary>
  void Format(ITreeNode first, ITreeNode last, CodeFormatProfile profile, AdditionalFormatterParameters parameters);

  IFormattingChanges CalculateFormattingChanges(DocumentRangeFormatTask task, IPsiSourceFile sourceFile, AdditionalFormatterParameters parameters);
}
