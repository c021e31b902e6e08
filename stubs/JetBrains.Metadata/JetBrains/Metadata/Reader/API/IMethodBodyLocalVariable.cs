// Stand-in for the host metadata reader's local variable of a method body: its declared type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMethodBodyLocalVariable
  {
    IMetadataType Type { get; }
  }
}
