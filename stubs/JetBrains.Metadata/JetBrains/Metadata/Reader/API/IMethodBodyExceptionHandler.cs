// Stand-in for the host metadata reader's exception handling clause of a method body.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMethodBodyExceptionHandler
  {
    int TryOffset { get; }
    int TryLength { get; }
    int HandlerOffset { get; }
    int HandlerLength { get; }
  }
}
