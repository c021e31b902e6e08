// Stands in for the Roslyn worker's model: a project it failed to compile, with the exception text.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdFailure(string ProjectPath, string TargetFrameworkId, string Exception);
