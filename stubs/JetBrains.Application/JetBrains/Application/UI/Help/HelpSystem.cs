// Stands in for the host platform's help viewer.
using JetBrains.Application.Help;

namespace JetBrains.Application.UI.Help;

public class HelpSystem
{
  // The IDE opens the topic in its help viewer; there is none here.
  public void ShowProductHelp(HelpId helpId, string anchor = "")
  {
  }

  // The topic the keyword names, or the product's help when it names none.
  public static void TryShowHelpOrFallbackToProductHelp(HelpSystem helpSystem, string keyword) => helpSystem.ShowProductHelp(keyword);
}
