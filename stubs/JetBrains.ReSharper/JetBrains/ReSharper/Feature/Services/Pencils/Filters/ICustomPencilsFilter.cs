// Stands in for the IDE's pencil filter that keeps its on/off state in its own settings.
using JetBrains.Application.Settings;
using JetBrains.DataFlow;

namespace JetBrains.ReSharper.Feature.Services.Pencils.Filters;

public interface ICustomPencilsFilter : IPencilsFilter
{
  ISimpleSignal Changed { get; }

  bool GetValue(IContextBoundSettingsStore source);

  void SetValue(bool value, IContextBoundSettingsStore dest, IContextBoundSettingsStore oldValuesSource);

  void CopyValue(IContextBoundSettingsStore source, IContextBoundSettingsStore dest);

  void ResetValue(IContextBoundSettingsStore dest);
}
