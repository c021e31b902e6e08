// Stands in for the IDE AI assistant's per-language part of its chat actions.
using System.Diagnostics.CodeAnalysis;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.ContextActions;

public interface ILanguageComponent
{
  ChatIntentionSourceType SourceType { get; }

  PsiLanguageType Language { get; }

  bool IsApplicableFor(ProjectFileType languageType);

  bool TryGetSpecificName(ITreeNode treeNode, [MaybeNullWhen(false)] out string name);
}
