/*
 * Registers Razor as a chat-intention source, tied to the Razor PSI language and applicable only
 * to Razor project files.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI.ContextActions;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Razor;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor;

[ShellComponent(Instantiation.DemandAnyThreadSafe)]
public class RazorLanguageComponent : ILanguageComponent
{
  public ChatIntentionSourceType SourceType => ChatIntentionSourceType.Razor;
  public PsiLanguageType Language => RazorLanguage.Instance;

  public bool IsApplicableFor(ProjectFileType languageType) =>
    languageType is RazorProjectFileType;

  /// <summary>
  /// Razor nodes never get a specific name: the method always returns false with a null name.
  /// </summary>
  public bool TryGetSpecificName(ITreeNode treeNode, [MaybeNullWhen(false)] out string name)
  {
    name = null;
    return false;
  }
}
