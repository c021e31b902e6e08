// Stands in for the host platform's component that holds the UI culture and makes resource managers for it.
using System.Globalization;
using System.Reflection;
using System.Resources;
using JetBrains.Application.I18n.Plurals;
using JetBrains.DataFlow;

namespace JetBrains.Application.I18n;

public class CultureContextComponent
{
  /// <summary>
  /// Set by the application once it has started; resource accessors watch it.
  /// </summary>
  public static readonly IProperty<CultureContextComponent> Instance = new Property<CultureContextComponent>();

  public JetResourceManager CreateResourceManager(string baseName, Assembly assembly) =>
    new(new ResourceManager(baseName, assembly), new ChoiceFormatter(CultureInfo.CurrentUICulture));
}
