/*
 * Listens on the DPA model for help requests until the lifetime ends and opens help for each
 * keyword, falling back to product help.
 */
using JetBrains.Annotations;
using JetBrains.Application.UI.Help;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider
{
  public class RiderDpaHelp
  {
    public RiderDpaHelp([NotNull] HelpSystem helpSystem, DpaModel model, Lifetime lifetime)
    {
      model.ShowHelp.Advise(lifetime, keyword =>
      {
        HelpSystem.TryShowHelpOrFallbackToProductHelp(helpSystem, keyword);
      });
    }
  }
}
