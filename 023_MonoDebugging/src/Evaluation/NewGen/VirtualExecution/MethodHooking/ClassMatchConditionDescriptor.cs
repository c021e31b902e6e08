using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.MethodHooking
{
  /// <summary>
  /// Picks the type whose methods a hook replaces, by its full name.
  /// </summary>
  public record ClassMatchConditionDescriptor(string TypeFullName)
  {
    public bool Matches(IMetadataClassType type) => type?.Type?.FullName == TypeFullName;
  }
}
