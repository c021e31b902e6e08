// Stands in for the IDE AI assistant's match of code against a tree's text, white space aside.
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeCompletion.Insertion;

public static class EquivalentCodeMatcher
{
  /// <summary>
  /// True when the file's text from the offset in the token starts with the code's characters, white space aside;
  /// formattedCode is then that text.
  /// </summary>
  public static bool CheckCodeIsPrefix(string code, ITokenNode token, int offsetInToken, [NotNullWhen(true)] out string? formattedCode)
  {
    var text = (token.GetContainingFile() ?? (ITreeNode) token).GetText()[(token.GetTreeStartOffset().Offset + offsetInToken)..];
    var end = 0;
    foreach (var c in code.Where(c => !char.IsWhiteSpace(c)))
    {
      while (end < text.Length && char.IsWhiteSpace(text[end]))
        end++;
      if (end == text.Length || text[end++] != c)
      {
        formattedCode = null;
        return false;
      }
    }
    formattedCode = text[..end];
    return true;
  }
}
