// Stands in for the IDE's zone of the project model.
namespace JetBrains.ProjectModel;

public interface IProjectModelZone
{
}
