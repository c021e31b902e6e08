// Stands in for the host platform's facts about the IDE showing an options page.

namespace JetBrains.Application.UI.Options;

public class OptionsPageContext
{
  public bool IsReSharper { get; set; }

  public bool IsRider { get; set; }
}
