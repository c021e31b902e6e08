// Stand-in for the host metadata reader's method definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataMethod : IMetadataTypeMember
  {
    IMetadataParameter[] Parameters { get; }
    IMetadataReturnValue ReturnValue { get; }
    System.Reflection.MethodAttributes Attributes { get; }
    IMetadataTypeParameter[] TypeParameters { get; }
  }
}
