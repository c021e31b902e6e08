namespace Mono.Debugging.Win32
{
  /// <summary>An evaluation running in the debuggee, as the session lists it while it runs.</summary>
  public class EvaluationInfo
  {
    public EvaluationInfo(string evalDescription)
    {
      EvalDescription = evalDescription;
    }

    public string EvalDescription { get; }

    public override string ToString() => EvalDescription;
  }
}
