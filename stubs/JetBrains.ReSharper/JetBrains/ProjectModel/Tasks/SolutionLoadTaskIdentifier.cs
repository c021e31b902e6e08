// Stands in for the IDE's name of a task run while a solution loads.
namespace JetBrains.ProjectModel.Tasks;

public record SolutionLoadTaskIdentifier(string Name);
