namespace JetBrains.Rider.Model;

/// <summary>What the solution's source generators are doing, as the frontend shows it.</summary>
public enum SourceGeneratorsStatus
{
  None,
  Evaluating,
  Running
}
