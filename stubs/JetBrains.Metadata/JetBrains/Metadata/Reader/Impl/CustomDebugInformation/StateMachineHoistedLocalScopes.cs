// Stand-in for the host metadata reader's record of a state machine's hoisted local scopes: the IL range each hoisted local is visible in.
namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  public class StateMachineHoistedLocalScopes
  {
    public StateMachineHoistedLocalScopes(StateMachineHoistedLocalScope[] scopes) => Scopes = scopes;

    public StateMachineHoistedLocalScope[] Scopes { get; }
  }
}
