// Stands in for the host platform's localised resource manager of one resource set.
using System.Globalization;
using System.Resources;
using JetBrains.Application.I18n.Plurals;

namespace JetBrains.Application.I18n;

public class JetResourceManager
{
  private readonly ResourceManager? myResourceManager;

  public JetResourceManager(ResourceManager? resourceManager, ChoiceFormatter? choiceFormatter)
  {
    myResourceManager = resourceManager;
    ChoiceFormatter = choiceFormatter;
  }

  /// <summary>
  /// Null where no culture is set up, e.g. before the application has started.
  /// </summary>
  public ChoiceFormatter? ChoiceFormatter { get; }

  public string? GetString(string name) => myResourceManager?.GetString(name, CultureInfo.CurrentUICulture);

  public string? GetString(string name, CultureInfo? culture) => myResourceManager?.GetString(name, culture ?? CultureInfo.CurrentUICulture);
}
