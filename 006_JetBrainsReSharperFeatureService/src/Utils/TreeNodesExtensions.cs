/*
 * Maps a tree node onto the tree of another PSI language in the same source file and returns the
 * matching first and last destination tokens as a CodeRange.
 */
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Utils;

public static class TreeNodesExtensions
{
  public static bool TryTranslate(
    this ITreeNode originalNode,
    PsiLanguageType destinationLanguage, out CodeRange destinationRange)
  {
    ITokenNode firstToken = originalNode.GetFirstTokenIn();
    ITokenNode lastToken = originalNode.GetLastTokenIn();
    IPsiSourceFile? psiSourceFile = originalNode.GetSourceFile();
    if (psiSourceFile == null)
    {
      destinationRange = default;
      return false;
    }

    ITreeNode? translatedFirstToken = null;
    ITreeNode? translatedLastToken = null;

    // The forward scan walks the node's tokens from the first to the last inclusive. It stops at
    // the first token that has a valid document range and a destination-language file covering
    // that range. For example, a markup token with no C# file at its range is skipped and the next
    // token is tried.
    for (var currentToken = firstToken; currentToken != lastToken.GetNextToken();
         currentToken = currentToken.GetNextToken())
    {
      if (currentToken == null)
        break;
      DocumentRange tokenDocumentRange = currentToken.GetDocumentRange();
      if (!tokenDocumentRange.IsValid())
        continue;

      IFile? translatedFile =
        psiSourceFile.GetPsiFile(destinationLanguage, tokenDocumentRange);
      if (translatedFile == null)
        continue;

      TreeTextRange translatedRange = translatedFile.Translate(tokenDocumentRange);
      translatedFirstToken = translatedFile.FindTokenAt(translatedRange.StartOffset);
      break;
    }

    // The backward scan mirrors the forward one, from the last token down to the first, and also
    // takes the destination token at the translated start offset.
    for (var currentToken = lastToken;
         currentToken != firstToken.GetPreviousToken();
         currentToken = currentToken.GetPreviousToken())
    {
      if (currentToken == null)
        break;

      DocumentRange tokenDocumentRange = currentToken.GetDocumentRange();
      if (!tokenDocumentRange.IsValid())
        continue;

      IFile? translatedFile =
        psiSourceFile.GetPsiFile(destinationLanguage, tokenDocumentRange);
      if (translatedFile == null)
        continue;

      TreeTextRange translatedRange = translatedFile.Translate(tokenDocumentRange);
      translatedLastToken = translatedFile.FindTokenAt(translatedRange.StartOffset);
      break;
    }

    // If either scan finds no translatable token, the whole translation fails with a default
    // range.
    if (translatedFirstToken == null || translatedLastToken == null)
    {
      destinationRange = default;
      return false;
    }

    destinationRange = new CodeRange(translatedFirstToken, translatedLastToken);
    return true;
  }
}
