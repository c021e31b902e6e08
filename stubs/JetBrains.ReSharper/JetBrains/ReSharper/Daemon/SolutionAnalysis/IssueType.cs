// Stands in for the IDE's kind of code issue, with the group it belongs to.
namespace JetBrains.ReSharper.Daemon.SolutionAnalysis;

public sealed record IssueType(string Id, string GroupId);
