// Stand-in for the host metadata reader's method body: its method, decoded instructions, locals and handlers.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMethodBody
  {
    IMetadataMethod Method { get; }
    JetBrains.Metadata.IL.Instruction[] Instructions { get; }
    IMetadataType[] LocalVariables { get; }
    IMethodBodyExceptionHandler[] ExceptionHandlers { get; }
  }
}
