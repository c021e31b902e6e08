using JetBrains.dotMemory.Avalonia.GUI.Common.Services;
using JetBrains.dotMemory.Core;
using JetBrains.Util.CommandLineMapper.Attributes;

namespace JetBrains.Profilers.Components
{
  /// <summary>The profiler's own options on the UI process's command line.</summary>
  public sealed class DotMemoryCommandLineOptions
  {
    [BoolOption("internal", HelpText = "Turns the profiler's internal mode on")]
    public bool IsInternal { get; set; }

    public InternalSettings Internal => new(IsInternal);
  }

  /// <summary>The profiler's clipboard in this process: Avalonia's, which the UI host carries to the IDE.</summary>
  public sealed class DotMemoryAvaloniaClipboard : IDmClipboard
  {
  }
}
