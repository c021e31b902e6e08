// Stands in for the IDE's extra options of a formatting run.
using JetBrains.Application.Progress;
using JetBrains.Application.Settings;

namespace JetBrains.ReSharper.Psi.CodeStyle;

public class AdditionalFormatterParameters
{
  public AdditionalFormatterParameters(IProgressIndicator? progress = null, IContextBoundSettingsStore? overrideSettingsStore = null)
  {
    OverrideSettingsStore = overrideSettingsStore;
  }

  public IContextBoundSettingsStore? OverrideSettingsStore { get; set; }
}
