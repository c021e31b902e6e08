using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;
using JetBrains.TextControl;

namespace JetBrains.Profilers.BuildScript
{
  /// <summary>The environment of the memory profiler's UI process that the IDE starts; the process host turns it on.</summary>
  public interface IDotMemoryRiderEnvironmentZone
  {
  }
}

namespace JetBrains.Profilers.Components
{
  /// <summary>
  /// The memory profiler's UI components in this process; the startup activator turns it on, and it brings the
  /// project model and text control zones the components are marked with.
  /// </summary>
  public interface IDotMemoryRiderZone : IRequire<IProjectModelZone>, IRequire<ITextControlsZone>
  {
  }
}
