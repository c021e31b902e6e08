// Stands in for the host platform's hint on how a whole settings key is read.
namespace JetBrains.Application.Settings;

public enum SettingsOptimization
{
  OptimizeDefault,
}
