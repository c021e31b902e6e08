// Stands in for the IDE's registry of the installed .NET platforms.
namespace JetBrains.ProjectModel.Platforms;

public interface IPlatformManager
{
}
