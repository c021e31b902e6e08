using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.MethodHooking
{
  /// <summary>
  /// Picks the hooked method by name and parameter count.
  /// </summary>
  public record MethodMatchConditionDescriptor(string Name, int ParameterCount)
  {
    public bool Matches(IMetadataMethod method) => method.Name == Name && method.Parameters.Length == ParameterCount;
  }
}
