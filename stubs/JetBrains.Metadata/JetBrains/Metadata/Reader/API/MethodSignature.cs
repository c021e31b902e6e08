// Stand-in for the host metadata reader's method signature, as far as the parameter count.
namespace JetBrains.Metadata.Reader.API
{
  public class MethodSignature
  {
    public MethodSignature(int paramCount)
    {
      ParamCount = paramCount;
    }

    public int ParamCount { get; }
  }
}
