// Stands in for the IDE's Razor parser: splits the text into tokens (words, white space, single symbols) and groups @using lines, @ code (up to its closing brace, or an expression up to a line break or tag) and HTML tags.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;
using JetBrains.ReSharper.Psi.Html.Impl.Tree;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Razor.Impl.Tree;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Text;

namespace JetBrains.ReSharper.Psi.Razor.Parsing;

public sealed class RazorElementFactory
{
  private static readonly Regex Token = new(@"\s+|\w+|.", RegexOptions.Singleline);

  private readonly PsiLanguageType myLanguage;

  private RazorElementFactory(PsiLanguageType language) => myLanguage = language;

  public static RazorElementFactory GetInstance(PsiLanguageType language) => new(language);

  public IFile CreateFile(IBuffer buffer, IPsiModule? psiModule)
  {
    var tokens = Token.Matches(buffer.GetText()).Select(match => match.Value).ToList();
    var file = new RazorFileElement(psiModule);
    for (var i = 0; i < tokens.Count;)
    {
      // Any @ or < except the last token opens a group whatever follows, so the @ of an e-mail
      // address or of @@ opens one too, unlike Razor, which keeps those as text.
      if (tokens[i] is "@" or "<" && i + 1 < tokens.Count)
        file.AddChild(ParseGroup(tokens, ref i));
      else
        file.AddChild(new LeafElement(myLanguage, tokens[i++]));
    }
    return file;
  }

  private CompositeElement ParseGroup(List<string> tokens, ref int i)
  {
    CompositeElement group = tokens[i] == "<" ? new HtmlTagElement(myLanguage)
      : tokens[i + 1] == "using" ? new RazorNamespaceImportElement(myLanguage)
      : new RazorCodeElement(myLanguage);
    var depth = 0;
    var braces = false;
    group.AddChild(new LeafElement(myLanguage, tokens[i++]));
    for (; i < tokens.Count; i++)
    {
      var token = tokens[i];
      var ends = group switch
      {
        HtmlTagElement => token == ">",
        RazorNamespaceImportElement => token.Contains('\n'),
        _ => depth == 0 && !braces && (token.Contains('\n') || token == "<"),
      };
      if (ends && group is not HtmlTagElement)
        break;
      group.AddChild(new LeafElement(myLanguage, token));
      depth += token == "{" ? 1 : token == "}" ? -1 : 0;
      braces |= token == "{";
      if (ends || group is RazorCodeElement && braces && depth == 0)
      {
        i++;
        break;
      }
    }
    return group;
  }
}
