// Stand-in for the host metadata reader's method signature, as far as the parameter count.
namespace JetBrains.Metadata.Reader.API
{
  public class MethodSignature
  {
    public MethodSignature(int paramCount, IMetadataType returnType = null)
    {
      ParamCount = paramCount;
      ReturnType = returnType;
    }

    public int ParamCount { get; }
    public IMetadataType ReturnType { get; }
  }
}
