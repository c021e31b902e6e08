// Stands in for the IDE's registry of the installed .NET platforms: nothing here asks it anything.
using JetBrains.Application;

namespace JetBrains.ProjectModel.Platforms;

[ShellComponent]
public class PlatformManager : IPlatformManager
{
}
