// Stands in for the coverage engine's id of a progress report.
namespace JetBrains.dotCover.Workspace.Contract.Infrastructure;

public interface IProgressId
{
}
