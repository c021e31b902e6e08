using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Ide.Rider.Settings
{
  /// <summary>
  /// The view switches of the profiler's tool window: each a pipe the toggles and the views follow.
  /// </summary>
  public interface IRiderViewSettingsProvider
  {
    IDataController<bool> ShowFlameGraph { get; }
    IDataController<bool> ShowTopMethods { get; }
    IDataController<bool> GroupByThread { get; }
    IDataController<bool> ShowDiskManagementTab { get; }
  }
}
