/*
 * Extends ProcessInfo with a runtime string fixed at construction.
 */
namespace Mono.Debugging.Client
{
  public class ClrProcessInfo : ProcessInfo
  {
    public ClrProcessInfo(long id, string name, string runtime) : base(id, name)
    {
      Runtime = runtime;
    }

    public string Runtime { get; }
  }
}
